/*
 * Removes its own GameObject as soon as the component wakes.
 */
using UnityEngine;

public class DebugSupport : MonoBehaviour {
	void Awake() {
		Destroy(this.gameObject);
	}
}
