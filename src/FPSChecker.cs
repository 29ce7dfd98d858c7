/*
 * Shows a frame-rate and heap readout near the top-right corner, recomputing the rate once per
 * interval from the frames counted since the last sample.
 */
using UnityEngine;

public class FPSChecker : MonoBehaviour {
	
	private float thresholdFPS = 30f;
	private float interval = 1f;
	private float startTime;
	private int count;
	
	private float fps;
	private float memory;

	void Start()
	{
		this.startTime = Time.time;
		this.count = 0;
	}
	
	void Update ()
	{	
		this.count++;
		float now = Time.time;
		float time  = now - this.startTime;
		if ( time >= this.interval ){
			// Frames over elapsed seconds: 45 frames across 1.5 s gives 30 fps.
			this.fps = this.count / time;
			
			this.memory = System.GC.GetTotalMemory ( true ) / 1000L;
			
			this.count = 0;
			this.startTime = now;
		}
	}
	
	void OnGUI()
	{
		
		GUILayout.BeginArea (new Rect (Screen.width - 100,0,300,300));
		GUILayout.BeginVertical();
				
		GUILayout.Label (string.Format ("{0:F}fps", this.fps));
		// Dividing the Profiler heap size in bytes by 1048576 gives whole megabytes, shown beside
		// the system memory size.
		GUILayout.Label ("" + Profiler.usedHeapSize / 1048576 + " / " + SystemInfo.systemMemorySize + " MB");
		
		
		
		GUILayout.EndVertical();
		GUILayout.EndArea ();
	}
}
