/*
 * Polls time-limited WWW requests once per frame and passes each result to a caller-supplied
 * callback. Init creates the shared list, and callers add WWWDownloadTexture or WWWDownloadText
 * objects to it. The static Update must then run every frame to advance them, while Uninit only
 * empties the list. Each request starts in its constructor and reports at most once through
 * SetData. It then disposes its WWW and is dropped from the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DownLoad {

	/// <summary>
	/// DL済みのWWW
	/// </summary>
	public static List<WWWDownload> wwwDownloads;

	public class WWWDownload {
		
		protected WWW www;
		/// <summary>
		/// DLしようとしているUrl
		/// </summary>
		private string url;
		private float cancelTime;
		/// <summary>
		/// DLを開始した時刻
		/// </summary>
		private float startTime;
		
		protected WWWDownload(string url, float cancelTime) {
			this.cancelTime = cancelTime;
			this.url = url;
			startTime = Time.time;
			this.www = new WWW(this.url);
		}
		
		/// <summary>
		/// Returns false while the request is live, including on the frame it finishes, and returns
		/// true only on a later call, after www has been cleared. The timeout is tested first, so a
		/// request that completed but outlived cancelTime seconds is reported as failed.
		/// </summary>
		public bool Update()
		{
			if(this.www != null){
				// DL中
				if (Time.time - this.startTime > this.cancelTime){
					this.SetData (false);
					this.www.Dispose ();
					this.www = null;
				}else if (this.www.error != null){
					this.SetData (false);
					this.www.Dispose ();
					this.www = null;
				}else if (this.www.isDone){
					this.SetData (true);
					this.www.Dispose ();
					this.www = null;
				}
				return false;
			}else{
				// DL終了したWWW
				return true;
			}	
		}
		
		protected virtual void SetData(bool succeed){
		}
	}
	
	public class WWWDownloadTexture : WWWDownload {
		public event Action<Texture> setTexture;
		public WWWDownloadTexture( Action<Texture> setTexture, string url, float cancelTime):base(url, cancelTime) { 
			this.setTexture += setTexture;
		}
		
		protected override void SetData(bool succeed){
			if (!succeed){ 
				this.setTexture (null); 
			}else if(this.setTexture != null){
				this.setTexture (this.www.texture);
			}
			// Clearing the event drops the callback after its single use.
			this.setTexture = null;
		}
	}
	
	public class WWWDownloadText : WWWDownload {
		public event Action<string> setText;
		public WWWDownloadText( Action<string> setText, string url, float cancelTime):base(url, cancelTime) { 
			this.setText += setText;
		}
		
		protected override void SetData(bool succeed){
			if (!succeed){ 
				this.setText (null); 
			}else if(this.setText != null){
				this.setText (this.www.text);
			}
			this.setText = null;
		}
	}


	public static void Init() {
		wwwDownloads = new List<WWWDownload>( );
	}

	public static void Uninit() {
		wwwDownloads.Clear( );
	}

	public static void Update() {
		for( int i = 0; i < wwwDownloads.Count; i++ ) {
			if( wwwDownloads[i].Update( ) ) {
				// Stepping i back keeps the element shifted into slot i from being skipped.
				wwwDownloads.RemoveAt( i );
				i--;
			}
		}
	}
}
