using UnityEngine;

public class RRInappBillingPluginKit
{
#if UNITY_ANDROID
	private static AndroidJavaClass unityPlayerClass;

	public static void Init()
	{
		unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	}

	public static bool BuyProduct(string productId)
	{
		AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

		string name = Native.MyName();
		string token = Native.MyToken();
		string url = Global.apiServer + "/users/add_android_item/" + name;
		object[] arguments = { productId.ToString(), url, name, token, Global.sharedSecret};
		return currentActivity.Call<bool>("BuyItem", arguments);
	}
#endif
}
