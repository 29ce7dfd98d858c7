/*
 * Returns the device id from WebMediator to callers as the UDID.
 */
using UnityEngine;

public static class AndroidData
{
	
	public static string GetUdid(){
		return WebMediator.GetUuid();
	}
}
