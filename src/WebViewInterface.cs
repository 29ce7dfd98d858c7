/*
 * Handles messages from the embedded page for login, logout, password, purchase and user-data
 * upload. It also opens server pages whose URLs carry the udid or user name plus a SHA-1 hex of
 * that value joined with the shared key. Opening a page disables the listed colliders, keeps the
 * screen awake and raises _ObjDestroy. Closing reverses each step, raises _ObjCreate and collects
 * garbage. Paths it does not recognise fall through to the base handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebViewInterface : WebViewInterfaceBase
{

	[SerializeField]
	private List<GameObject> webHideObj;
	
	private List<BoxCollider> webHideCollider;
	
	
	public event System.Action _ObjCreate;
	public event System.Action _ObjDestroy;

	/// <summary>
	/// Built once at type initialisation, this is appended to page URLs as the query string,
	/// tagging the platform and the app version.
	/// </summary>
	public static string versionURL = "?v=" + (Native.onWebPlayer ? "webplayer_" : "android_" ) + Native.appVersion;

	protected override void Start ()
	{
        base.Start();
	}
	
	protected override void ProcessMessages(WebMediator.WebMediatorMessage message)
	{
		if (message.path == "/login_success") {
            string name = message.args["name"] as string;
            string token = message.args["token"] as string;
			Login.SetCookie(name, token);
			Global.ShowAlertDialog(string.Empty, message.args["message"] as string, "OK", string.Empty);
			DeactivateWebView();
			// The two device checks are independent, so a device matching both gets two bonus
			// grants, each on its own new GameObject.
			if (Native.isArrowsTab){
				GameObject go = new GameObject("grantbonus");
				ExtraBonus extraBonus = go.AddComponent<ExtraBonus>();
				extraBonus.GrantBonus(ExtraBonus.Type.ARROWSTab);
			}
			if (Native.isArrowsTab13){
				GameObject go = new GameObject("grantbonus");
				ExtraBonus extraBonus = go.AddComponent<ExtraBonus>();
				extraBonus.GrantBonus(ExtraBonus.Type.ARROWSTab13);
			}

			MyTcpip.News();
		}
		else if (message.path == "/login_fail") {
			Global.ShowAlertDialog(string.Empty, message.args["message"] as string, "OK", string.Empty);
		}
		else if (message.path == "/signup_fail") {
			Global.ShowAlertDialog(string.Empty, message.args["message"] as string, "OK", string.Empty);
		}
		else if (message.path == "/logout") {
			Login.ResetCookie();
			MyTcpip.News();
			Global.ShowAlertDialog(string.Empty, message.args["message"] as string, "OK", string.Empty);
		}
		else if (message.path == "/change_password_success"){
			OnReturn();
			Global.ShowAlertDialog(string.Empty, message.args["message"] as string, "OK", string.Empty);
		}
		else if (message.path == "/change_password_fail"){
			OnReturn();
			Global.ShowAlertDialog(string.Empty, message.args["message"] as string, "OK", string.Empty);
		}
		else if (message.path == "/goodbye_success") {
			Login.ResetCookie();
			MyTcpip.News();
			Global.ShowAlertDialog(string.Empty, message.args["message"] as string, "OK", string.Empty);
		}
		else if (message.path == "/need_login") {
			// The session is cleared first and then the login page is reopened, so the user lands
			// on login rather than on a closed view.
			DeactivateWebView();
			Login.ResetCookie();
			MyTcpip.News();
			Global.ShowAlertDialog(string.Empty, message.args["message"] as string, "OK", string.Empty);
			ShowLoginWindow();
		}
		else if (message.path == "/purchase") {
            string productId = message.args["product_id"] as string;
			RRInappBillingPluginKit.BuyProduct(productId);
		}
		else if (message.path == "/get_userdata") {
			WWWForm form = new WWWForm();
			string name = Native.MyName();
			string udid = Native.MyUdid();
            string url = message.args["url"] as string;
            string msg = message.args["message"] as string;
			form.AddField("name", name);
			form.AddField("udid", udid);
			form.AddField("message", msg);
			// The form is posted only when the URL resolves to the API or kansen server. The
			// request is not awaited and its response is never read.
			if (IsOwnServerUrl(url)) {
				new WWW(url, form);
			}
		}
		else {
			base.ProcessMessages(message);
		}
	}

	private static bool IsOwnServerUrl(string url)
	{
		System.Uri target;
		// Only absolute URLs pass; null, empty or relative input returns false.
		if (string.IsNullOrEmpty(url) || !System.Uri.TryCreate(url, System.UriKind.Absolute, out target)) {
			return false;
		}
		return IsSameServer(target, Global.apiServer) || IsSameServer(target, Global.kansenUrl);
	}

	private static bool IsSameServer(System.Uri target, string serverUrl)
	{
		System.Uri server;
		if (string.IsNullOrEmpty(serverUrl) || !System.Uri.TryCreate(serverUrl, System.UriKind.Absolute, out server)) {
			return false;
		}
		// Scheme, host and port are compared case-insensitively, and path and query are ignored.
		// So a URL that differs only in path matches, but one on another port does not.
		return System.Uri.Compare(target, server, System.UriComponents.SchemeAndServer, System.UriFormat.Unescaped, System.StringComparison.OrdinalIgnoreCase) == 0;
	}

	private void ShowLoginWindow()
	{
		// The udid travels together with its digest under the shared key, so the server can pair
		// the two.
		string url = Global.apiServer + "/loginm/" + Native.MyUdid() + "/" + Utility.Sha1HexDigest(Native.MyUdid() + Global.sharedSecret) + versionURL;
		ActivateWebView(url);
	}
	
	private void OnDuel()
	{
		if (Global.IsLogin() == false) {
			ShowLoginWindow();
			return;
		}
		
		DeactivateWebView();
		Global.SetDuelStart(true);
	}
	
	private void OnKansen()
	{
		ActivateWebView(Global.kansenUrl + "/games/" + versionURL);
	}
	
	private void OnMyPage()
	{
		if (Global.IsLogin() == false) {
			ShowLoginWindow();
			return;
		}
		
		// Logged-in pages sign the token rather than the udid, while the path carries the user
		// name.
		string digest = Utility.Sha1HexDigest(Native.MyToken() + Global.sharedSecret);
		string url = Global.apiServer + "/users/" + Native.MyName() + "/" + digest + versionURL;
		ActivateWebView(url);
	}
	
	private void OnSearch()
	{
		ActivateWebView(Global.apiServer + "/users/_search");
	}

	private void OnMoney()
	{
		if (Global.IsLogin() == false) {
			ShowLoginWindow();
			return;
		}
		
		string digest = Utility.Sha1HexDigest(Native.MyToken() + Global.sharedSecret);
		string url = Global.apiServer + "/android_store/" + Native.MyName() + "/" + digest + versionURL;
		ActivateWebView(url);
	}
	
	private void OnSet()
	{
		string secret = Global.sharedSecret;
		string udidDigest = Utility.Sha1HexDigest(Native.MyUdid() + secret);
		string udidPath = "/" + Native.MyUdid() + "/" + udidDigest + versionURL;
		
		// Guests get only the udid path. Logged-in users get their name and a digest of name,
		// token and key, followed by the same udid path.
		if (Global.IsLogin() == false) {
			string url = Global.apiServer + "/setup" + udidPath;
			ActivateWebView(url);
		} else {
			string digest = Utility.Sha1HexDigest(Native.MyName() + Native.MyToken() + secret);
			ActivateWebView(Global.apiServer + "/setup/" + Native.MyName() + "/" + digest + udidPath);
		}
	}
	
	private void OnConventionRanking()
	{
		ActivateWebView(Competition.rankingUrl);
	}

	protected override void ActivateWebView(string url, int left, int top, int right, int bottom)
	{
		ChangeButtonState(false);
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		base.ActivateWebView(url, left, top, right, bottom);
		
		// _ObjDestroy is invoked directly, so at least one handler must be attached before any
		// page opens.
		_ObjDestroy();
	}
	
	protected override void DeactivateWebView()
	{
		// The base method acts only when the escape button is active, but these steps and
		// _ObjCreate run on every call.
		ChangeButtonState(true);
		
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		base.DeactivateWebView();
		
		_ObjCreate();
		
    	Utility.GarbageCollection(Utility.GCMode.Normal);
	}
	
	private void ChangeButtonState( bool enabled )
	{
		// The collider list is built on first use and then cached, so objects added to webHideObj
		// afterwards are never toggled.
		setWebHideCollider();
		
		webHideCollider.ForEach( (BoxCollider collider) => {
			collider.enabled = enabled;
		});
	}
	
	private void setWebHideCollider()
	{
		if( webHideCollider != null ) return;
		
		webHideCollider = new List<BoxCollider>();
		
		webHideObj.ForEach((GameObject go) => {
			// Null entries and objects without a BoxCollider are skipped.
			if( go != null ){
				BoxCollider col = go.GetComponent<BoxCollider>();
				if( col != null ){
					webHideCollider.Add (col);
				}
			}
		});
	}
}
