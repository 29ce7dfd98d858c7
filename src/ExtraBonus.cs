/*
 * Grants a one-time bonus per device. GrantBonus checks a saved flag for the bonus type and, if it
 * is unset, starts a coroutine that posts a signed form to the API server. On a reply without the
 * marker text, the coroutine tells the user and sets the flag. Every path ends in EndEvent, which
 * clears the shared processing guard and destroys this object, so each instance is single-use.
 */
using UnityEngine;

using System;
using System.Collections;

public class ExtraBonus : MonoBehaviour
{

	public enum Type : int
	{
		ARROWSTab,
		ARROWSTab13,
		Max,
	}

	/// <summary>
	/// The key is "bonus" plus the enum number, so ARROWSTab13 gives "bonus1"; reordering the enum
	/// would move saved flags.
	/// </summary>
	string GetSaveName(Type type)
	{
		return "bonus" + ((int)type);
	}

	/// <summary>
	/// Static, so only one grant request runs across all instances; while it is set, GrantBonus
	/// starts nothing and leaves the object alive.
	/// </summary>
	static bool processing = false;

	public void GrantBonus(Type type)
	{
		switch (type) {
		case ExtraBonus.Type.ARROWSTab:
			//今回はARROWStabを買ったら無条件に１０００WP付与だから引き換え券データをチェックしない
			if (PlayerPrefs.GetInt(GetSaveName(type), 0) == 0) {
				//付与
				if (!processing) {
					processing = true;
					// Started by name, so the string must match the coroutine's method name
					// exactly.
					StartCoroutine("sendDataArrows");
				}
			} else {
				// Already granted, so nothing is sent and the object is removed.
				EndEvent();
			}		
			break;
		case ExtraBonus.Type.ARROWSTab13:
			//今回はARROWS13を買ったら無条件に３０００WP付与だから引き換え券データをチェックしない
			if (PlayerPrefs.GetInt(GetSaveName(type), 0) == 0) {
				//付与
				if (!processing) {
					processing = true;
					StartCoroutine("sendDataArrows13");
				}
			} else {
				EndEvent();
			}		
			break;
		}

	}

	private void EndEvent()
	{
		processing = false;
		Destroy(gameObject);

	}

	private IEnumerator sendDataArrows()
	{
		WWWForm form = new WWWForm();
		string productId = "wp1000";
		// Joins the product name and device id, giving one order per device for this bonus.
		string orderId = "arrowstab" + WebMediator.GetProductName() + ":" + WebMediator.GetUuid();
		string purchaseTime = Utility.GetNowUnixTime().ToString();

		// 不正使用対策
		// sha1(name + order_id + secret)
		string name = Native.MyName();
		string token = Native.MyToken();
		string url = Global.apiServer + "/users/add_android_item/" + name;
		// The hex SHA-1 of name, order id and shared secret, sent so the server can check the
		// request.
		string secret = Utility.Sha1HexDigest(name + orderId + Global.sharedSecret);

		form.AddField("product_id", productId);
		form.AddField("order_id", orderId);
		form.AddField("date", purchaseTime);
		form.AddField("secret", secret);

		WWW result = new WWW(url, form);
		yield return result;
		//成功か失敗かをサーバーに確認する。
		if (!string.IsNullOrEmpty(result.error)) {
			//処理失敗した場合
			//何もしない
		} else {
			// The flag is set only on a reply without the marker text; a network error leaves it
			// 0, so a later GrantBonus sends again.
			if (!result.text.Contains("既に")) {
				Global.ShowToast("ARROWSTabをお買い上げ頂きありがとうございます。1000WPを付与致しました。マイページの【WPを利用する】からご利用ください。");
				PlayerPrefs.SetInt(GetSaveName(ExtraBonus.Type.ARROWSTab), 1);
			}
		}
		// Runs after both success and failure, releasing the guard.
		EndEvent();
	}

	private IEnumerator sendDataArrows13()
	{
		WWWForm form = new WWWForm();
		string productId = "arrows13";
		string orderId = "arrows13" + WebMediator.GetProductName() + ":" + WebMediator.GetUuid();
		string purchaseTime = Utility.GetNowUnixTime().ToString();
		
		// 不正使用対策
		// sha1(name + order_id + secret)
		string name = Native.MyName();
		string token = Native.MyToken();
		string url = Global.apiServer + "/users/add_special_gift/" + name;
		string secret = Utility.Sha1HexDigest(name + orderId + Global.sharedSecret);
		
		form.AddField("product_id", productId);
		form.AddField("order_id", orderId);
		form.AddField("date", purchaseTime);
		form.AddField("secret", secret);
		
		WWW result = new WWW(url, form);
		yield return result;
		//成功か失敗かをサーバーに確認する。
		if (!string.IsNullOrEmpty(result.error)) {
			//処理失敗した場合
			//何もしない
		} else {
			if (!result.text.Contains("既に")) {
				// Shows the server's reply text as the alert body.
				Native.Alert(string.Empty, result.text);
				PlayerPrefs.SetInt(GetSaveName(ExtraBonus.Type.ARROWSTab13), 1);
			}
		}
		EndEvent();
	}

}
