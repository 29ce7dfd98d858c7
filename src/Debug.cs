/*
 * Shadows UnityEngine.Debug with wrappers that forward logging, breaking and line drawing. Each
 * wrapper is marked Conditional("Log"), so calls to it are dropped from builds where the Log
 * symbol is not defined. Even where Log is defined, IsEnable returns false, so nothing reaches
 * Unity. Both Assert overloads have empty bodies.
 */
using UnityEngine;
using System.Diagnostics;

public static class Debug {
	[Conditional("Log")]
	public static void Break() {
		if(IsEnable()) {
			// global:: starts the lookup at the root namespace, so the call reaches Unity's class
			// and not this one.
			global::UnityEngine.Debug.Break();
		}
	}
	
	[Conditional("Log")]
	public static void Log(object message) {
		if(IsEnable()) {
			global::UnityEngine.Debug.Log(message);
		}
	}
	
	[Conditional("Log")]
	public static void Log(object message, UnityEngine.Object context) {
		if(IsEnable()) {
			global::UnityEngine.Debug.Log(message, context);
		}
	}
	
	[Conditional("Log")]
	public static void LogWarning(object message) {
		if(IsEnable()) {
			global::UnityEngine.Debug.LogWarning(message);
		}
	}
	
	[Conditional("Log")]
	public static void LogWarning(object message, UnityEngine.Object context) {
		if(IsEnable()) {
			global::UnityEngine.Debug.LogWarning(message, context);
		}
	}
	
	[Conditional("Log")]
	public static void LogError(object message) {
		if(IsEnable()) {
			global::UnityEngine.Debug.LogError(message);
		}
	}
	
	[Conditional("Log")]
	public static void LogError(object message, UnityEngine.Object context) {
		if(IsEnable()) {
			global::UnityEngine.Debug.LogError(message, context);
		}
	}
	
	[Conditional("Log")]
		public static void DrawLine(UnityEngine.Vector3 v1, UnityEngine.Vector3 v2, UnityEngine.Color color) {
		if(IsEnable()) {
			global::UnityEngine.Debug.DrawLine(v1, v2, color);
		}
	}
	
	[Conditional("Log")]
	public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color color) {
		if(IsEnable()) {
			global::UnityEngine.Debug.DrawRay(start, dir, color);
		}
	}
	
	[Conditional("Log")]
	public static void Assert(bool condition) {
		if(IsEnable()) {
		}
	}
	
	[Conditional("Log")]
	public static void Assert(bool condition, string message) {
		if(IsEnable()) {
		}
	}
	
	/// <summary>
	/// This is the single switch for every wrapper here, and returning false silences them even in
	/// builds that define Log.
	/// </summary>
	static bool IsEnable() {
		return false;
	}
}
