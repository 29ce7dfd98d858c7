using UnityEngine;
using System;

/// <summary>
/// The bridge to the Android device: server addresses, the game information, the device's
/// dialogs, toasts and web view events. It lives on one persistent object of the first scene,
/// which also runs the downloads and starts billing.
/// </summary>
public class Global : MonoBehaviour
{
	public static string apiServer { get; private set; }
	public static string kansenUrl { get; private set; }
	public static string sharedSecret { get; private set; }
	public static GameInfo gameInfo { get; private set; }

	public static event Action _CallBackShowPlayerInfo;
	public static event Action<int[], int[], int[]> _CallBackUpdateClock;
	public static event Action<string> _ShowWebView;
	public static event Action<string, int, int, int, int> _ShowWebViewSize;
	public static event Action _HideWebView;

	static int status = 1;
	static bool duelStart;
	static Global instance;
	static AndroidJavaObject activity;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		gameObject.name = "Global";
		DontDestroyOnLoad(gameObject);
		DownLoad.Init();
		RRInappBillingPluginKit.Init();
	}

	void Update()
	{
		DownLoad.Update();
	}

	static AndroidJavaObject Activity
	{
		get
		{
			if (activity == null)
			{
				activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			}
			return activity;
		}
	}

	public static void SetGlobals(string apiDomain, string images, string kansen, string secret)
	{
		apiServer = "http://" + apiDomain;
		kansenUrl = kansen;
		sharedSecret = secret;
	}

	public static void SetGameInfo(string xml)
	{
		gameInfo = new GameInfo(xml, Native.MyName());
		ShowPlayerInfo();
	}

	public static void ShowPlayerInfo()
	{
		if (_CallBackShowPlayerInfo != null)
		{
			_CallBackShowPlayerInfo();
		}
	}

	public static void SetGameResultInfo(string info)
	{
		gameInfo.SetGameResultInfo(info);
	}

	public static void ShowGameResultInfo()
	{
		if (gameInfo == null || gameInfo.endPlayerInfo == null)
		{
			return;
		}
		string text = gameInfo.GetResultPrizeString();
		foreach (string s in new string[] { gameInfo.GetResultRankupString(), gameInfo.GetResultStreakString() })
		{
			if (s != string.Empty)
			{
				text += "\n" + s;
			}
		}
		ShowAlertDialog(gameInfo.GetResultTitleString(), text, "OK", string.Empty);
	}

	public static void SetClock(int t0, int t1, int t0visible, int t1visible, int t0Type, int t1Type)
	{
		if (_CallBackUpdateClock != null)
		{
			_CallBackUpdateClock(new int[] { t0, t1 }, new int[] { t0visible, t1visible }, new int[] { t0Type, t1Type });
		}
	}

	/// <summary>
	/// Shows the device's dialog; GetStatus is -1 until the user answers.
	/// </summary>
	public static void ShowAlertDialog(string title, string message, string cancelButtonTitle, string otherButtonTitle)
	{
		status = -1;
		Activity.Call("showAlertDialog", title, message, cancelButtonTitle, otherButtonTitle);
	}

	public static void ShowToast(string message)
	{
		Activity.Call("showToast", message);
	}

	/// <summary>
	/// -1 while a dialog is open, then the user's answer: 0 cancel, 1 OK.
	/// </summary>
	public static int GetStatus()
	{
		return status;
	}

	/// <summary>
	/// The device sends the user's answer to a dialog here.
	/// </summary>
	void SetStatus(string answer)
	{
		status = int.Parse(answer);
	}

	public static string GetName()
	{
		return Login.name;
	}

	public static string GetToken()
	{
		return Login.token;
	}

	public static bool IsLogin()
	{
		return !string.IsNullOrEmpty(Login.name) && !string.IsNullOrEmpty(Login.token);
	}

	public static string GetUdid()
	{
		return AndroidData.GetUdid();
	}

	public static void SetDuelStart(bool state)
	{
		duelStart = state;
	}

	public static bool GetGameStartedStatus()
	{
		return duelStart;
	}

	public static void HideWebView()
	{
		if (_HideWebView != null)
		{
			_HideWebView();
		}
	}

	/// <summary>
	/// The login is no longer valid: it is forgotten and the login page opens.
	/// </summary>
	public static void CookieFailed()
	{
		Login.ResetCookie();
		GameObject webView = GameObject.FindGameObjectWithTag("WebView");
		if (webView != null)
		{
			webView.SendMessage("ShowLoginWindow");
		}
	}
}
