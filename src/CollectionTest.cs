using UnityEngine;

public class CollectionTest: MonoBehaviour {
	int num = 0;

	void Start() {
	}

	void Update() {
	}
	void OnGUI () {
		if (GUI.Button (new Rect (0, 0, 200, 200), "collection")) {
			// Each press logs and plays the next entry. num is never reset.
			string str = SoundDebug.eventlist [num];
			print (str);
			MyWWW.MoveEffect (str);
			num++;
		}
	}
}
