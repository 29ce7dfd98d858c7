/*
 * Forwards every web view message unchanged to the base class handler.
 */
using UnityEngine;

public class WebViewInterfaceShogi : WebViewInterfaceBase
{
	public GameObject clockObject;
	
    protected override void ProcessMessages(WebMediator.WebMediatorMessage message)
    {
		base.ProcessMessages(message);
    }
}
