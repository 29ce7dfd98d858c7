/*
 * Maps SceneID values to scene names, both to check which scene is loaded and to start an
 * asynchronous load.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneManager : SingletonMonoBehaviour<SceneManager> {
	public enum SceneID {
		Opening,
		PracticeSetting,
		PracticeShogi,
		Setting,
		Shogi,
		Max,
	};

	/// <summary>
	/// Max has no entry, so calling IsScene or LoadScene with it throws KeyNotFoundException.
	/// </summary>
	static readonly Dictionary<SceneID,string> sceneName = new Dictionary<SceneID, string>() {
		{SceneID.Opening, "Opening"},
		{SceneID.PracticeSetting, "PracticeSetting"},
		{SceneID.PracticeShogi, "PracticeShogi"},
		{SceneID.Setting, "Setting"},
		{SceneID.Shogi, "Shogi"},
	};
	
	public static bool IsScene (SceneID id) {
		return Application.loadedLevelName == sceneName [id];
	}

	public static void LoadScene (SceneID id) {
		Application.LoadLevelAsync (sceneName [id]);
	}
}
