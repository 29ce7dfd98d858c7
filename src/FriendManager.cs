using System;
using UnityEngine;

public class FriendManager : MonoBehaviour {
	
	static int _loginFriendNum = 0;
	public static event Action _friendUpdateEvent;
	public static int loginFriendNum {
		get {
			return _loginFriendNum;
		}
		set {
			// The event fires after the field changes and only when the value differs.
			if (_loginFriendNum != value) {
				_loginFriendNum = value;
				//フレンド数更新通知
				if (_friendUpdateEvent != null) {
					_friendUpdateEvent();
				}
			}
		}
	}
}
