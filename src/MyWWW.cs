using UnityEngine;
using System.Collections.Generic;

public class MyWWW : MonoBehaviour
{

	private static string kakoiUrl = Native.GetImagesURL() + "/kakoi/";
	private static string tesujiUrl = Native.GetImagesURL() + "/tesuji/";
	private static string senpouUrl = Native.GetImagesURL() + "/senpou/";
	private static string specialUrl = Native.GetImagesURL() + "/special/";

	private static string soundBaseUrl = Native.GetSoundURL() + "/";
	private static string soundKakoiUrl = soundBaseUrl + "kakoi/";
	private static string soundTesujiUrl = soundBaseUrl + "tesuji/";
	private static string soundSenpouUrl = soundBaseUrl + "senpou/";
	private static string soundSpecialUrl = soundBaseUrl + "special/";
	private static string soundExtension = ".mp3";


	private const string imageSuffix = "-xs.png";

	/// <summary>
	/// Each formation tag is shown only once until Init clears this set.
	/// </summary>
	private static HashSet<string> done = new HashSet<string>();
	/// <summary>
	/// www and wwwKakoiVoice are always set and cleared together; Update dereferences both when www
	/// is non-null.
	/// </summary>
	private static WWW www = null;
	private static WWW wwwKakoiVoice = null;
	public GameObject BaseKakoi;
	public GameObject BaseTesuji;

	private class VoiceListData
	{
		public int id { get; private set; }
		public int num { get; private set; }
		public string folder { get; private set; }
		public string[] name { get; private set; }
		/// <summary>
		/// Line format is id,count,folder,name1..nameCount; a malformed line throws from int.Parse
		/// or the index.
		/// </summary>
		public void Init(string str)
		{
			string[] list = str.Split( new char[]{ ',' } );
			id = int.Parse(list[ 0 ]);
			num = int.Parse(list[ 1 ]);
			folder = list[ 2 ].Trim();
			name = new string[ num ];
			for( int i = 0; i < num; ++i )
			{
				name[ i ] = list[ 3 + i ].Trim();
			}
		}
		public string GetName()
		{
			int num = Random.Range(0, this.num);
			return name[ num ];
		}
	}
	private static VoiceListData[] voiceList = null;

	private static WWW wwwSound = null;
	private static float lastCastleTime = 0;
	private static float lastSoundTime = 0;
	private static int soundID;

	public void Start()
	{
		Init();
		DownLoadVoiceList();
	}
	private void DownLoadVoiceList()
	{
		// On failure the list download is retried every 10 seconds until it succeeds.
		DownLoad.wwwDownloads.Add(new DownLoad.WWWDownloadText( (string text) =>
		                                                       {
			if (text == null)
			{
				Invoke("DownLoadVoiceList", 10f);
				return;
			}
			string txt = text;
			txt = txt.TrimEnd(new char[]{'\n','\r'});
			string[] list = txt.Split(new char[]{'\n'});
			// Blank lines still get an uninitialised entry, so their index exists but has a null
			// folder and name array.
			voiceList = new VoiceListData[ list.Length ];
			for( int i = 0; i < list.Length; ++i )
			{
				voiceList[ i ] = new VoiceListData();
				if (string.IsNullOrEmpty(list[i]))
				{
					continue;
				}
				voiceList[ i ].Init( list[ i ] );
			}
		}, soundBaseUrl + "voicelist.csv", 20f) );
	}

	private static void Init()
	{
		done.Clear();
		www = null;
		wwwKakoiVoice = null;
		wwwSound = null;
		soundID = -1;
	}

	private void Update()
	{
		if( www != null )
		{
			// 長すぎてもキャンセル.
			if (Time.time - lastCastleTime > 3.5f)
			{
				www.Dispose();
				wwwKakoiVoice.Dispose();
				www = null;
				wwwKakoiVoice = null;
			}
			// error.
			else if (www.error != null || wwwKakoiVoice.error != null)
			{
				www.Dispose();
				wwwKakoiVoice.Dispose();
				www = null;
				wwwKakoiVoice = null;
			}
			else if( www.isDone && wwwKakoiVoice.isDone )
			{
				AudioClip audioClip = wwwKakoiVoice.GetAudioClip(false);
				Voice.PlayOneShot( audioClip );

				GameObject go;
				// The URL decides which prefab is used: tesuji gets BaseTesuji, every other
				// category BaseKakoi.
				if( www.url.IndexOf("tesuji") >= 0 )
				{
					go = (GameObject)Instantiate( BaseTesuji );
				}
				else
				{
					go = (GameObject)Instantiate( BaseKakoi );
				}
				if (Setting.IsBulletGame())
					go.GetComponent<BlackOut>().Speed *= 2;
				go.renderer.material.mainTexture = www.texture;
				www.Dispose();
				wwwKakoiVoice.Dispose();
				www = null;
				wwwKakoiVoice = null;
			}
		}
		
		// Nothing is polled until the voice list has loaded.
		if( voiceList != null && wwwSound != null )
		{
			// After one second, or on error, the fallback sound for soundID is played instead of
			// the download.
			if (Time.time - lastSoundTime > 1f)
			{
				PlaySoundNow();
				wwwSound.Dispose();
				wwwSound = null;
			}
			// error.
			else if (wwwSound.error != null)
			{
				PlaySoundNow();
				wwwSound.Dispose();
				wwwSound = null;
			}
			else if( wwwSound.isDone )
			{
				AudioClip audioClip = wwwSound.GetAudioClip(false);
				Voice.PlayOneShot( audioClip );
				soundID = -1;
				wwwSound.Dispose();
				wwwSound = null;
			}
		}
	}


	public static void MoveEffect( string move )
	{
		// Only the first tag not yet shown starts a download; later tags in the same move wait for
		// another call. A new request disposes and replaces any pending one.
		string[] moveList = move.Split(new char[]{' '});
		foreach( var one in moveList )
		{
			if( one.Contains( "kakoi_" ) )
			{
				if (!done.Contains( one ) )
				{
					lastCastleTime = Time.time;
					done.Add( one );
					string str = one.Replace( "kakoi_", string.Empty );
					if (www != null) { www.Dispose(); wwwKakoiVoice.Dispose(); }
					www = new WWW( kakoiUrl + str + imageSuffix );
					wwwKakoiVoice = new WWW( soundKakoiUrl + str + soundExtension );
					break;
				}
			}
			else if( one.Contains( "tesuji_" ) )
			{
				if( !done.Contains( one ) )
				{
					done.Add( one );
					string str = one.Replace( "tesuji_", string.Empty );
					lastCastleTime = Time.time;
					if (www != null) { www.Dispose(); wwwKakoiVoice.Dispose(); }
					www = new WWW( tesujiUrl + str + imageSuffix );
					wwwKakoiVoice = new WWW( soundTesujiUrl + str + soundExtension );
					break;
				}
			}
			else if( one.Contains( "senpou_" ) )
			{
				if( !done.Contains( one ) )
				{
					done.Add( one );
					string str = one.Replace( "senpou_", string.Empty );
					lastCastleTime = Time.time;
					if (www != null) { www.Dispose(); wwwKakoiVoice.Dispose(); }
					www = new WWW( senpouUrl + str + imageSuffix );
					wwwKakoiVoice = new WWW( soundSenpouUrl + str + soundExtension );
					break;
				}
			}
			else if( one.Contains( "special_" ) )
			{
				if( !done.Contains( one ) )
				{
					done.Add( one );
					string str = one.Replace( "special_", string.Empty );
					lastCastleTime = Time.time;
					if (www != null) { www.Dispose(); wwwKakoiVoice.Dispose(); }
					www = new WWW( specialUrl + str + imageSuffix );
					wwwKakoiVoice = new WWW( soundSpecialUrl + str + soundExtension );
					break;
				}
			}
		}
	}

	public static void DownLoadSound( int id )
	{
		try
		{
			// Without the list the fallback is played immediately.
			if( voiceList == null )
			{
				soundID = id;
				PlaySoundNow();
				return;
			}
			// A pending id that was not yet heard is played through the fallback before being
			// replaced.
			if (soundID != -1)
				PlaySoundNow();
			soundID = id;
			lastSoundTime = Time.time;
			if (wwwSound != null) wwwSound.Dispose();
			// An id outside the list, or a blank entry, throws and falls into the fallback below.
			wwwSound = new WWW(soundBaseUrl + voiceList[ id ].folder + voiceList[ id ].GetName() + soundExtension );
		}
		catch( System.Exception )
		{
			PlaySoundNow();
			wwwSound = null;
		}
	}

	private static void PlaySoundNow()
	{
		Voice.PlayDownLoadNow( soundID );
		soundID = -1;
	}

}
