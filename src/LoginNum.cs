/*
 * Writes the visitor count to every child UILabel, adding the online friend count when it is
 * nonzero, at start and whenever the news or friend update events fire.
 */
using UnityEngine;

// ログイン人数ラベル表示管理クラス
public class LoginNum : MonoBehaviour {
    private UILabel[] uls;

    void Start () {
        NewsData._newsUpdateEvent += UpdateLoginNum;
        FriendManager._friendUpdateEvent += UpdateLoginNum;
        
        uls = gameObject.GetComponentsInChildren<UILabel>();
        UpdateLoginNum();
	}

    void OnDestroy()
    {
        NewsData._newsUpdateEvent -= UpdateLoginNum;
        FriendManager._friendUpdateEvent -= UpdateLoginNum;
    }

    private void UpdateLoginNum()
    {
        string text = string.Empty;
        // A count of 0 or less empties every label, even when friends are online.
        if (NewsData.loginNum > 0)
        {
            text = "現在の入場者数:" + NewsData.loginNum + "人";
            if (FriendManager.loginFriendNum != 0)
            {
                text += "(友達" + FriendManager.loginFriendNum + "人)";
            }
        }
        foreach (UILabel ul in uls)
        {
            ul.text = text;
        }
    }
}
