using UnityEngine;

/// <summary>
/// UIBtnWWW - Launches a Weblink in the browser for you when clicked.
/// Nothing is opened when the internet is not reachable.
/// </summary>
[AddComponentMenu("EZ GUI/Controls/Weblink Button")]
public class UIBtnWWW : UIButton
{
	/// <summary>
	/// Opened as given; Copy takes it over only when the Settings flag is set.
	/// </summary>
	public string URL;	//URL to the HTML file

    public override void OnInput(ref POINTER_INFO ptr)
    {
        // The base sees every event first, even when the button is disabled or hidden. DoURL is
        // invoked by name, so renaming it stops the link without error; reachability is checked
        // when it runs, after the delay.
        if (deleted) return;

        // forward the input message to the parent
        base.OnInput(ref ptr);

        // pass everything to the parent if the button is not enabled or the button
        // is not active and visible
        if (!m_controlIsEnabled || IsHidden())
            return;

        // open the URL when the specified event occurs
        if (ptr.evt == whenToInvoke)
            Invoke("DoURL", delay);
    }
	
	/// <summary>
	/// Opens the URL.
	/// </summary>
	protected void DoURL()
	{
        // is the internet available?
        if (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable)
		    UnityEngine.Application.OpenURL(URL);
	}

    public override void Copy(SpriteRoot s)
    {
        Copy(s, ControlCopyFlags.All);
    }

    public override void Copy(SpriteRoot s, ControlCopyFlags flags)
    {
        base.Copy(s, flags);

        // The base copy runs for any SpriteRoot; URL is taken only from another UIBtnWWW.
        if ( !( s is UIBtnWWW ) )
            return;

        UIBtnWWW fromBtn = ((UIBtnWWW)s);

        // Every bit of Settings must be present in flags.
        if ((flags & ControlCopyFlags.Settings) == ControlCopyFlags.Settings)  // copy settings?
        {
            URL = fromBtn.URL;
        }
    }

    /// <summary>
    /// Creates a UIBtnWWW and parents it.
    /// </summary>
    /// <param name="name">The name of the gameobject that the control will live in, including "(Clone)".</param>
    /// <param name="pos">The location of the origin of the control, referenced at the center of the control.</param>
    /// <returns>The instantiated control.</returns>
    public static UIBtnWWW Create(string name, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        go.transform.position = pos;
        return (UIBtnWWW)go.AddComponent(typeof(UIBtnWWW));
    }

    /// <summary>
    /// Creates a UIBtnWWW and parents it.
    /// </summary>
    /// <param name="name">The name of the gameobject that the control will live in, including "(Clone)".</param>
    /// <param name="pos">The location of the origin of the control, referenced at the center of the control.</param>
    /// <param name="rotation">The rotation of the origin of the control.</param>
    /// <returns>The instantiated control.</returns>
    public static UIBtnWWW Create(string name, Vector3 pos, Quaternion rotation)
    {
        GameObject go = new GameObject(name);
        go.transform.position = pos;
        go.transform.rotation = rotation;
        return (UIBtnWWW)go.AddComponent(typeof(UIBtnWWW));
    }
}
