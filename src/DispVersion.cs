/*
 * Sets every UILabel on this object and its children to "version " plus Native.appVersion.
 */
using UnityEngine;

public class DispVersion : MonoBehaviour {
	
	void Awake(){
        foreach(UILabel label in gameObject.GetComponentsInChildren<UILabel>()){
            label.text = "version " + Native.appVersion;
        }
	}
}
