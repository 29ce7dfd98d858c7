/*
 * Downloads a picture and a voice clip for effect tags in a move string and, when both arrive,
 * plays the voice and spawns a textured overlay. Separately it downloads a randomly chosen voice
 * file per sound id, falling back to Voice.PlayDownLoadNow when the list, the download or the
 * lookup fails. All state is static and shared by every instance, while each instance's Update
 * polls the pending WWW objects every frame. Start resets that state and fetches voicelist.csv,
 * whose rows feed DownLoadSound.
 */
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
	/// Tags already requested; each tag starts a download at most once until Init clears the set.
	/// </summary>
	private static HashSet<string> shownTags = new HashSet<string>();
	/// <summary>
	/// www and wwwVoice are always set and cleared together; Update dereferences both when www
	/// is non-null.
	/// </summary>
	private static WWW www = null;
	private static WWW wwwVoice = null;
	public GameObject BaseKakoi;
	public GameObject BaseTesuji;

	/// <summary>
	/// One row of voicelist.csv: an id, a count, a folder, then exactly count file names. A row
	/// with fewer than 3 + count fields throws during Init.
	/// </summary>
	private class VoiceListData
	{
		public int id { get; private set; }
		public int count { get; private set; }
		public string folder { get; private set; }
		public string[] names { get; private set; }
		public void Init(string line)
		{
			string[] fields = line.Split( new char[]{ ',' } );
			id = int.Parse(fields[ 0 ]);
			count = int.Parse(fields[ 1 ]);
			folder = fields[ 2 ].Trim();
			names = new string[ count ];
			for( int i = 0; i < count; ++i )
			{
				names[ i ] = fields[ 3 + i ].Trim();
			}
		}
		public string GetName()
		{
			// Picks uniformly among the names, because Random.Range with int bounds excludes
			// count.
			int index = Random.Range(0, count);
			return names[ index ];
		}
	}
	private static VoiceListData[] voiceList = null;

	private static WWW wwwSound = null;
	/// <summary>
	/// Time.time of the last picture/voice request and of the last sound request, which Update
	/// checks against 3.5 s and 1 s timeouts.
	/// </summary>
	private static float lastCastleTime = 0;
	private static float lastSoundTime = 0;
	/// <summary>
	/// Id waiting to be played; -1 means nothing is pending, so PlaySoundNow is not run twice for
	/// one id.
	/// </summary>
	private static int soundID;

	public void Start()
	{
		Init();
		DownLoadVoiceList();
	}
	private void DownLoadVoiceList()
	{
		DownLoad.wwwDownloads.Add(new DownLoad.WWWDownloadText( (string text) =>
		                                                       {
			if (text == null)
			{
				// A null text makes the whole list download retry after ten seconds via Invoke.
				Invoke("DownLoadVoiceList", 10f);
				return;
			}
			// Trailing line breaks are trimmed so the final newline adds no row. Blank lines in
			// between still get an uninitialized entry, so array positions stay aligned;
			// DownLoadSound indexes by position, not by the parsed id.
			string[] lines = text.TrimEnd(new char[]{'\n','\r'}).Split(new char[]{'\n'});
			voiceList = new VoiceListData[ lines.Length ];
			for( int i = 0; i < lines.Length; ++i )
			{
				voiceList[ i ] = new VoiceListData();
				if (string.IsNullOrEmpty(lines[i]))
				{
					continue;
				}
				voiceList[ i ].Init( lines[ i ] );
			}
		}, soundBaseUrl + "voicelist.csv", 20f) );
	}

	private static void Init()
	{
		// Static fields outlive any one instance, so Start wipes them; after this every tag may
		// show again.
		shownTags.Clear();
		www = null;
		wwwVoice = null;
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
				wwwVoice.Dispose();
				www = null;
				wwwVoice = null;
			}
			// error.
			else if (www.error != null || wwwVoice.error != null)
			{
				www.Dispose();
				wwwVoice.Dispose();
				www = null;
				wwwVoice = null;
			}
			else if( www.isDone && wwwVoice.isDone )
			{
				// This runs only when both downloads have finished. A URL containing "tesuji"
				// picks BaseTesuji; every other category, including senpou and special, uses
				// BaseKakoi.
				AudioClip audioClip = wwwVoice.GetAudioClip(false);
				Voice.PlayOneShot( audioClip );

				GameObject go;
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
				wwwVoice.Dispose();
				www = null;
				wwwVoice = null;
			}
		}
		
		// Sound polling waits until voiceList is loaded. After a one-second timeout or an error,
		// the pending id plays through the fallback instead.
		if( voiceList != null && wwwSound != null )
		{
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
				// The downloaded clip stands in for the fallback, so the pending id is cleared.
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
		foreach( var effectTag in moveList )
		{
			if( effectTag.Contains( "kakoi_" ) )
			{
				if (!shownTags.Contains( effectTag ) )
				{
					lastCastleTime = Time.time;
					shownTags.Add( effectTag );
					string fileName = effectTag.Replace( "kakoi_", string.Empty );
					if (www != null) { www.Dispose(); wwwVoice.Dispose(); }
					www = new WWW( kakoiUrl + fileName + imageSuffix );
					wwwVoice = new WWW( soundKakoiUrl + fileName + soundExtension );
					break;
				}
			}
			else if( effectTag.Contains( "tesuji_" ) )
			{
				if( !shownTags.Contains( effectTag ) )
				{
					shownTags.Add( effectTag );
					string fileName = effectTag.Replace( "tesuji_", string.Empty );
					lastCastleTime = Time.time;
					if (www != null) { www.Dispose(); wwwVoice.Dispose(); }
					www = new WWW( tesujiUrl + fileName + imageSuffix );
					wwwVoice = new WWW( soundTesujiUrl + fileName + soundExtension );
					break;
				}
			}
			else if( effectTag.Contains( "senpou_" ) )
			{
				if( !shownTags.Contains( effectTag ) )
				{
					shownTags.Add( effectTag );
					string fileName = effectTag.Replace( "senpou_", string.Empty );
					lastCastleTime = Time.time;
					if (www != null) { www.Dispose(); wwwVoice.Dispose(); }
					www = new WWW( senpouUrl + fileName + imageSuffix );
					wwwVoice = new WWW( soundSenpouUrl + fileName + soundExtension );
					break;
				}
			}
			else if( effectTag.Contains( "special_" ) )
			{
				if( !shownTags.Contains( effectTag ) )
				{
					shownTags.Add( effectTag );
					string fileName = effectTag.Replace( "special_", string.Empty );
					lastCastleTime = Time.time;
					if (www != null) { www.Dispose(); wwwVoice.Dispose(); }
					www = new WWW( specialUrl + fileName + imageSuffix );
					wwwVoice = new WWW( soundSpecialUrl + fileName + soundExtension );
					break;
				}
			}
		}
	}

	public static void DownLoadSound( int id )
	{
		try
		{
			// Before the list arrives there is nothing to look up, so the id plays at once through
			// the fallback.
			if( voiceList == null )
			{
				soundID = id;
				PlaySoundNow();
				return;
			}
			// A previous id that is still pending goes to the fallback before it is overwritten,
			// so a quick second call does not lose the first.
			if (soundID != -1)
				PlaySoundNow();
			soundID = id;
			lastSoundTime = Time.time;
			if (wwwSound != null) wwwSound.Dispose();
			wwwSound = new WWW(soundBaseUrl + voiceList[ id ].folder + voiceList[ id ].GetName() + soundExtension );
		}
		catch( System.Exception )
		{
			// An id past the end of voiceList throws before a download starts and falls back here.
			// So does a blank row, whose names array is null.
			PlaySoundNow();
			wwwSound = null;
		}
	}

	private static void PlaySoundNow()
	{
		// Hands the stored id to Voice.PlayDownLoadNow and marks nothing pending.
		Voice.PlayDownLoadNow( soundID );
		soundID = -1;
	}

}
