/*
 * Holds SmartPass validity and id as static properties that only this class can set; calls to its
 * methods are dropped unless the AuSmartPass symbol is defined.
 */
using System.Diagnostics;
using UnityEngine;

public static class AuSmartPass
{
	[Conditional("AuSmartPass")]
	public static void Init()
	{
	}

	static AndroidJavaClass unityPlayerClass = null;

	public static bool isValid{ get; private set; }

	public static int auId{ get; private set; }

	[Conditional("AuSmartPass")]
	public static void SetSmartPassState()
	{
	}
	[Conditional("AuSmartPass")]
	static void SetAuId()
	{
	}
}
