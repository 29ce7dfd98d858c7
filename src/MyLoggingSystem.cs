/*
 * Sends analytics events as GET requests that carry a stored device ID, the platform, the player
 * name, a random transaction number, the app version and the local time. Requests are kept in a
 * locked list so that the repeating WWWCheck can resend failures. Awake keeps the object across
 * scenes and builds the ID and the list that AddEvent relies on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MyLoggingSystem : MonoBehaviour {
	List<WWW> events;
	string id;
	string platform;
	bool isActive = true;

	public void AddEvent(string eventName) {
		if(!isActive)return;

		string url = "http://shogiwars-dev.example:3150/";

		string transaction = string.Empty;
		string name = string.IsNullOrEmpty (Native.MyName()) ? "guest" : Native.MyName ();
		for(int i=0;i<64;++i)transaction += UnityEngine.Random.Range(0,10).ToString();

		url += "?uuid=" + WWW.EscapeURL(id);
		url += "&platform=" + WWW.EscapeURL(platform);
		url += "&appname=" + WWW.EscapeURL("shogiwars");
		url += "&name=" + WWW.EscapeURL(name);
		url += "&eventName=" + WWW.EscapeURL(eventName);
		url += "&transactionID=" + WWW.EscapeURL(transaction);
		url += "&version=" + WWW.EscapeURL(Native.appVersion);
		url += "&timeStamp=" + WWW.EscapeURL(DateTime.Now.ToString());

		WWW www = new WWW(url);
		lock (events) events.Add(www);
	}
	
	void Awake() {
		GameObject.DontDestroyOnLoad(gameObject);
		gameObject.name = "LoggingSystem";
		
		id = UniqueID();
		platform = Native.MyPlatform ();
		events = new List<WWW>();

		isActive = true;

		isActive = false;

		if(!isActive) return;

		InvokeRepeating("WWWCheck",5,30);
		
		AddEvent("awake");
	}
	
	void OnApplicationPause(bool pause) {
		if(!pause){
			AddEvent("awake");
		}
	}
	
	void WWWCheck() {
		lock (events){
			for(int i = 0; i < events.Count; i++) {
				if(events[i].isDone) {
					if(!string.IsNullOrEmpty(events[i].error)) {
						// A failed request is replaced by a new one to the same url. The new
						// request is not done yet, so RemoveAll keeps it for the next pass and
						// drops only finished ones.
						events[i] = new WWW(events[i].url);
					}
				}
			}
			events.RemoveAll(www=>www.isDone);
		}
	}
	
	string UniqueID() {
		string key = "MyLoggerSystemID";
		string uniqueID = PlayerPrefs.GetString(key, null);
		// The ID is made once from 64 random digits and saved, then reused on later launches. The
		// integer Range excludes 9, so the digits run from 0 to 8.
		if(string.IsNullOrEmpty(uniqueID)) {
			uniqueID = string.Empty;
			for(int i=0;i<64;++i)
                uniqueID += UnityEngine.Random.Range(0,9).ToString();
			PlayerPrefs.SetString(key, uniqueID);
			PlayerPrefs.Save();
		}
		
		return uniqueID;
	}
}
