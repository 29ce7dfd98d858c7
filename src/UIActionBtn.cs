using UnityEngine;
using System;

/// <summary>
/// A UIButton that keeps the UIManager's ray state up to date while it is being pressed.
/// </summary>
[AddComponentMenu("EZ GUI/Controls/Action Button")]
public class UIActionBtn : UIButton
{
    /// <summary>
    /// Sets the ray state according to the pointer event and passes the input on.
    /// It tries to provide sensible behavior when the buttons are repeating.
    /// </summary>
    public override void OnInput(ref POINTER_INFO ptr)
    {
        // A deleted control ignores input entirely. The ray state below is set from controlState
        // before base.OnInput handles this event.
        if (deleted) return;

        // pass everything to the parent if the button is not enabled or the button
        // is not active and visible
        if (!m_controlIsEnabled || IsHidden())
        {
            // Disabled or hidden buttons leave the ray state alone, but the base still receives
            // the event.
            base.OnInput(ref ptr);
            return;
        }

        // set the pointer state so tooltips (and any other object that's interested) knows what
        // we are doing
        if (repeat == true)
            UIManager.instance.RayActive = controlState == CONTROL_STATE.ACTIVE ? UIManager.RAY_ACTIVE_STATE.Constant : UIManager.RAY_ACTIVE_STATE.Inactive;
        else if (ptr.evt == whenToInvoke)
            UIManager.instance.RayActive = UIManager.RAY_ACTIVE_STATE.Momentary;

        // let the base button resolve its state
        base.OnInput(ref ptr);
    }

    /// <summary>
    /// Creates a UIActionBtn and parents it.
    /// </summary>
    /// <param name="name">The name of the gameobject that the control will live in, including "(Clone)".</param>
    /// <param name="pos">The location of the origin of the control, referenced at the center of the control.</param>
    /// <returns>The instantiated control.</returns>
    public static UIActionBtn Create(string name, Vector3 pos)
    {
        // Rotation stays identity; use the overload below to set it.
        GameObject go = new GameObject(name);
        go.transform.position = pos;
        // The cast cannot fail because the added component is exactly this type.
        return (UIActionBtn)go.AddComponent(typeof(UIActionBtn));
    }

    /// <summary>
    /// Creates a UIActionBtn and parents it.
    /// </summary>
    /// <param name="name">The name of the gameobject that the control will live in, including "(Clone)".</param>
    /// <param name="pos">The location of the origin of the control, referenced at the center of the control.</param>
    /// <param name="rotation">The rotation of the origin of the control.</param>
    /// <returns>The instantiated control.</returns>
    public static UIActionBtn Create(string name, Vector3 pos, Quaternion rotation)
    {
        GameObject go = new GameObject(name);
        go.transform.position = pos;
        go.transform.rotation = rotation;
        return (UIActionBtn)go.AddComponent(typeof(UIActionBtn));
    }
}
