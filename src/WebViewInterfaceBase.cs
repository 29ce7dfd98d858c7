/*
 * Drives a native web view. While the view is visible, each frame shows the escape button and
 * drains every queued page message into ProcessMessages, which subclasses extend. The Global show
 * and hide events are bound only while the component is enabled.
 */
using UnityEngine;


public class WebViewInterfaceBase : MonoBehaviour 
{	
	public GameObject escapeButton;
	
	public GameObject returnButton;

	public Camera mainCamera;
	
	public float farClip;
	
	protected virtual void Start()
	{
	}

	private void OnEnable()
	{
		Global._HideWebView 		+= OnEscape;
		// Each event binds to the ActivateWebView overload whose parameters match its delegate
		// type.
		Global._ShowWebView			+= ActivateWebView;
		Global._ShowWebViewSize 	+= ActivateWebView;
	}
	
	private void OnDisable()
	{
		Global._HideWebView 		-= OnEscape;
		Global._ShowWebView 		-= ActivateWebView;
		Global._ShowWebViewSize		-= ActivateWebView;
	}
	
	
	private void Update()
	{		
		// Messages are read only while the view is visible; nothing is polled while it is hidden.
		if (WebMediator.IsVisible()) {
			escapeButton.active = true;
			
			_ProcessMessages();
		}
		else {
			escapeButton.active = false;
		}
	}
	
	private void _ProcessMessages()
	{
		while (true) {
			var message = WebMediator.PollMessage();
			if (message == null) {
				break;
			}
			
			ProcessMessages(message);
		}
	}
	
	protected virtual void ProcessMessages(WebMediator.WebMediatorMessage message)
	{
		if (message.path == "/toast") {
			Global.ShowToast(message.args["message"] as string);
		}
		else if (message.path == "/alert") {
			Global.ShowAlertDialog(
				message.args["title"] as string,
				message.args["message"] as string,
				message.args["cancel_button"] as string,
				message.args["other_button"] as string);
		}
		else if (message.path == "/error") {
			Global.ShowAlertDialog(
				message.args["title"] as string,
				message.args["message"] as string,
				"OK",
				string.Empty);
		}
		else if (message.path == "/news_message") {
			// The page text becomes the last field of a tab-separated record whose leading fields
			// are -1 and placeholder dashes.
			NewsData.UpdateNews("-1\t-\t-\t-\t" + message.args["message"]);
		}
		else if (message.path == "/visibleReturnButton") {
			returnButton.active = true;
		}
		else if (message.path == "/invisibleReturnButton") {
			returnButton.active = false;
		}
		else if (message.path == "/close") {
			DeactivateWebView();
		}
	}
	
	protected virtual void ActivateWebView(string url, int left, int top, int right, int bottom)
	{
		
		// The far clip plane switches to farClip while a page shows and is set back to 15 on
		// close.
		mainCamera.far = farClip;
		
		WebMediator.LoadUrl(url);
		WebMediator.SetMargin(left, top, right, bottom);
		WebMediator.Show();
	}

	protected void ActivateWebView(string url, float left, float top, float right, float bottom)
	{
	}

	protected void ActivateWebView(string url)
	{
		// The margins come from the game-view margin held by ChangeCameraSize.
		RectOffset margin = ChangeCameraSize.gameViewMargin;
		ActivateWebView(url, margin.left, margin.top, margin.right, margin.bottom);
	}

	protected virtual void DeactivateWebView()
	{
		// The escape button's active state serves as the open flag, so closing a view that is
		// already hidden does nothing. Loading a blank page discards the previous page.
		if (escapeButton.active == true) {
			mainCamera.far = 15f;
			
			escapeButton.active = false;
			if (returnButton != null) {
				returnButton.active = false;
			}
			
			WebMediator.Hide();
			WebMediator.LoadUrl("about:blank");
		}
	}

    protected void OnEscape()
	{	
		DeactivateWebView();
	}

	protected void OnReturn()
	{	
		WebMediator.GoBack();
	}
}
