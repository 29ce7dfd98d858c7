/*
 * On the web player, turns the attached camera's background gray, then removes this component.
 */
using UnityEngine;

public class ChangeBackColor : MonoBehaviour
{
	void Start() {
		if (Native.onWebPlayer) {
			this.gameObject.GetComponent<Camera>().backgroundColor = Color.gray;
		}
		Destroy( this );
	}
}
