/*
 * Runs an automatic play loop: while isActive, the AutoInput coroutine waits a random delay, then
 * calls Kishin.Run when a player exists, the game is in STM and Kishin is idle. Pausing or
 * quitting the app switches the loop off, and so does loading Opening.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AutoBattle : MonoBehaviour {
	public bool isActive {get; private set; }
	string stateName; 
	GameObject manager;
	int retryCount;

	void Start() {
		SetStateName();
	}
	
	void OnLevelWasLoaded() {
		if(SceneManager.IsScene(SceneManager.SceneID.Opening)) {
            // Going back to Opening stops the loop and turns auto play off.
            StopCoroutine("AutoInput");
            isActive = false;
            SetStateName();
        }
    }

	void OnApplicationPause(bool pause) {
		if(pause && isActive) {
			SwitchMode();
		}
	}

	void OnApplicationQuit() {
		if(isActive) {
			SwitchMode();
        }
    }

	IEnumerator AutoInput() {
		// Random.value lies between 0 and 1, so each pass waits up to one second.
		yield return new WaitForSeconds(UnityEngine.Random.value);

		if(isActive) {
			if(GlobalManager.GetPly() != null && GlobalManager.GameSt == GlobalManager.State.STM && !Kishin.IsRunning()) {
				// A ready Kishin resets retryCount. Otherwise the first miss still runs Kishin,
				// and a second miss in a row ends the game with LOSE.
				if(Kishin.GodPoint() > 0 && Kishin.reason == string.Empty) {
					retryCount = 0;
					Kishin.Run();
				}
				else {
					retryCount++;
					if(retryCount >= 2)GlobalManager.Finish("LOSE");
					else Kishin.Run();
				}
			}

            // The coroutine restarts itself by name so that the string-based StopCoroutine calls
            // can halt the loop.
            StartCoroutine("AutoInput");
		}
    }

	void SwitchMode () {
		StopCoroutine("AutoInput");
		isActive = !isActive;
		SetStateName ();
		if(isActive) {
			StartCoroutine("AutoInput");
        }
    }

	void OnGUI () {
		if(SceneManager.IsScene(SceneManager.SceneID.Shogi)) {
		}
    }

	void SetStateName () {
		stateName = !isActive ? "Auto Battle" : "Sleep Battle";
	}
}
