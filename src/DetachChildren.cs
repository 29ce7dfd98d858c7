/*
 * When this object is destroyed, unparents its children so they are not destroyed along with it.
 */
using UnityEngine;

public class DetachChildren : MonoBehaviour {
	void OnDestroy()
	{
		transform.DetachChildren();
	}
}
