// Stand-in for the EZ GUI plug-in: the members the scripts call (UIButton, SpriteRoot, SpriteText, POINTER_INFO,
// UIManager, ControlCopyFlags, CONTROL_STATE). A button passes pointer events to OnInput and invokes its method.
using System;
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, DRAG }
    public INPUT_EVENT evt;
}

public enum CONTROL_STATE { NORMAL, OVER, ACTIVE }

[Flags]
public enum ControlCopyFlags { Invocation = 16, State = 32, Settings = 64, All = 255 }

public class SpriteRoot : MonoBehaviour
{
    /// <summary>
    /// Both overloads do nothing here, while EZ GUI copies the source sprite's settings; in this
    /// stub only UIButton's override copies anything.
    /// </summary>
    public virtual void Copy(SpriteRoot s) { }
    public virtual void Copy(SpriteRoot s, ControlCopyFlags flags) { }
    /// <summary>
    /// EZ GUI reports its own hidden flag, set through Hide; here hidden means the component is
    /// disabled or the object is inactive in the hierarchy.
    /// </summary>
    public bool IsHidden() { return !enabled || !gameObject.activeInHierarchy; }
}

public class UIButton : SpriteRoot
{
    protected bool deleted;
    protected bool m_controlIsEnabled = true;
    public bool repeat;
    public CONTROL_STATE controlState = CONTROL_STATE.NORMAL;
    public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
    public float delay;
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = string.Empty;
    public bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }

    public virtual void OnInput(ref POINTER_INFO ptr)
    {
        if (deleted || !m_controlIsEnabled || IsHidden()) return;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) controlState = CONTROL_STATE.ACTIVE;
        else if (ptr.evt != POINTER_INFO.INPUT_EVENT.NO_CHANGE && ptr.evt != POINTER_INFO.INPUT_EVENT.MOVE) controlState = CONTROL_STATE.NORMAL;
        if (ptr.evt == whenToInvoke && scriptWithMethodToInvoke != null && methodToInvoke != string.Empty)
            scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
    }

    public override void Copy(SpriteRoot s, ControlCopyFlags flags)
    {
        if (!(s is UIButton b)) return;
        if ((flags & ControlCopyFlags.Invocation) == ControlCopyFlags.Invocation) { scriptWithMethodToInvoke = b.scriptWithMethodToInvoke; methodToInvoke = b.methodToInvoke; whenToInvoke = b.whenToInvoke; delay = b.delay; }
        if ((flags & ControlCopyFlags.State) == ControlCopyFlags.State) { controlState = b.controlState; m_controlIsEnabled = b.m_controlIsEnabled; }
        if ((flags & ControlCopyFlags.Settings) == ControlCopyFlags.Settings) repeat = b.repeat;
    }

    /// <summary>What a finger does to the button: press, then tap (release inside).</summary>
    public void Press()
    {
        var ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS };
        OnInput(ref ptr);
        ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
        OnInput(ref ptr);
    }
}

public class UIManager : MonoBehaviour
{
    public enum RAY_ACTIVE_STATE { Inactive, Momentary, Constant }
    static UIManager instanceValue;
    public RAY_ACTIVE_STATE RayActive = RAY_ACTIVE_STATE.Inactive;
    public static UIManager instance
    {
        get
        {
            if (instanceValue == null) instanceValue = FindObjectOfType<UIManager>() ?? new GameObject("UIManager").AddComponent<UIManager>();
            return instanceValue;
        }
    }
}

public class SpriteText : MonoBehaviour
{
    public enum Anchor_Pos { Upper_Left }
    public string Text = string.Empty;
    public float characterSize = 1, CharacterSpacing = 1;
    public Color color = Color.white;
    public Anchor_Pos anchor;
    public void SetColor(Color c) { color = c; }
    public void SetCharacterSize(float size) { characterSize = size; }
    public void SetAnchor(Anchor_Pos a) { anchor = a; }
}
