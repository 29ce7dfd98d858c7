using UnityEngine;

public class CollectionTest: MonoBehaviour {
	int index = 0;

	void Start() {
	}

	void Update() {
	}
	void OnGUI () {
		if (GUI.Button (new Rect (0, 0, 200, 200), "collection")) {
			// Each press logs and plays the next entry, starting again after the last.
			string eventName = SoundDebug.eventlist [index % SoundDebug.eventlist.Length];
			print (eventName);
			MyWWW.MoveEffect (eventName);
			index++;
		}
	}
}
