/*
 * Each frame while active, runs Kishin when the player is in STM and Kishin is idle, and turns
 * itself off when Kishin cannot run. trigger lets one run through despite a non-empty reason and
 * is cleared after each check.
 */
using UnityEngine;

public class AutoKishin : MonoBehaviour {
    bool isActive = false;
    string stateName;
    bool trigger = false;

    void Start() {
        SetStateName();
    }

    void Update() {
		if(isActive) {
			if(GlobalManager.GetPly() != null && GlobalManager.GameSt == GlobalManager.State.STM && !Kishin.IsRunning()) {
				if(Kishin.GodPoint() > 0 && (trigger || Kishin.reason == string.Empty)) {
					Kishin.Run();
				}
				else {
					isActive = !isActive;
					SetStateName();
				}
				trigger = false;
            }
        }
    }
	void OnGUI () {
	}
	
	void SetStateName () {
		stateName = !isActive ? "Auto  Kishin" : "Sleep Kishin";
	}
}
