/*
 * Plays one background music track at a time from prefabs under Music/bgmPrefab/, picked by List
 * index from the data table. Play(List) cross-fades: FadeOut fades the old object to zero and
 * schedules its destruction, and PlayBGM instantiates the new prefab at volume zero. PlayBGM then
 * sends its SoundController string messages to fade up and to set a loop-back point. All state is
 * static: bgmObject holds the live track object and playingBGMNo its track. Stop and FadeOut reset
 * playingBGMNo to Max, so the next Play of any track starts it anew.
 */
using UnityEngine;

public class BGM : Sound
{
	/// <summary>
	/// Values index data, so the order must match it: Matching1 to Matching7 are 0 to 4,
	/// _Matching_End and MatchingFriend are both 5, GameKishin is 9 and Max is 10. _Matching_End
	/// serves as the exclusive upper bound when a random matching track is picked.
	/// </summary>
	public enum List
	{
		_Matching_Start = -1,
		Matching1,
		Matching2,
		Matching3,
		Matching6,
		Matching7,
		_Matching_End,
		_Matching_Adjust = _Matching_End - 1,
		MatchingFriend = _Matching_End,
		GameStart,
		GameMid,
		GameEnd,
		GameKishin,
		Max,
	}

	protected class SoundBGMData : Sound.SoundData
	{
		public SoundBGMData(string fileName)
			: base(fileName)
		{
		}

		public SoundBGMData(string fileName, float loopBackTime)
			: base(fileName, true)
		{
			this.loopBackTime = loopBackTime;
		}

		public SoundBGMData(string fileName, float loopBackTime, bool loop, float volume)
			: base(fileName, loop, volume)
		{
			this.loopBackTime = loopBackTime;
		}

		/// <summary>
		/// Playback position in seconds that SoundController jumps back to once the clip has
		/// wrapped; 0 turns the jump off.
		/// </summary>
		public float loopBackTime {get; private set;}

		public const float defVolume = 0.125f;
		protected override float GetDefVolume()
		{
			return defVolume;
		}
	}


	static private string BGMRootPath = "Music/bgmPrefab/";


	static private SoundBGMData[] data =
	{
		new SoundBGMData("matching1", 0, true, 0.5f),
		new SoundBGMData("matching2", 0, true, 0.5f),
		new SoundBGMData("matching3", 0, true, 0.5f),
		new SoundBGMData("matching6", 0, true, 0.5f),
		new SoundBGMData("matching7", 0, true, 0.5f),
		new SoundBGMData("matching_friend", 0, false, 0.5f),
		new SoundBGMData("game_start", 4f),
		new SoundBGMData("game_mid", 3.431f),
		new SoundBGMData("game_end", 2.368f),
		new SoundBGMData("game_kishin", 6f),
	};

	/// <summary>
	/// Max means no track is current. Play compares against this value, so the repeated calls for
	/// one track that SoundManager makes each frame do nothing.
	/// </summary>
	static private List playingBGMNo = List.Max;


	static GameObject		bgmObject	= null;

	static float crossFadeTime = 2f;

	/// <summary>
	/// Forces the volume to zero, then sends Fade with {time, target volume} so SoundController
	/// ramps from 0 up to data.volume over time seconds. Any exception, such as a prefab that is
	/// not found, returns null.
	/// </summary>
	static GameObject PlayBGM(SoundBGMData data, string rootPath, float time)
	{
		try
		{
			GameObject	bgm		= Instantiate(Resources.Load(rootPath + data.fileName)) as GameObject;
			AudioSource	source	= bgm.GetComponent<AudioSource>();
			source.volume	= 0;
			bgm.SendMessage("Fade", new string[]{time.ToString(), data.volume.ToString()});
			bgm.SendMessage("SetLoopBackTime", data.loopBackTime.ToString());
			return bgm;
		}
		catch(System.Exception)
		{
			return null;
		}
	}

	static public void Play(List no)
	{
		// Acts only when the track changes and BgmState is 0, which SoundSetting treats as music
		// on. FadeOut must run first because it releases the old object before bgmObject is
		// replaced. With crossFadeTime 2, the old track falls to 0 while the new one rises over
		// the same 2 seconds.
		if(playingBGMNo != no && GameSetting.Config.GetData(GameSetting.Config.Name.BgmState) == 0)
		{
			FadeOut(crossFadeTime);
			bgmObject	= PlayBGM(data[(int)no], BGMRootPath, crossFadeTime);
			// PlayingName returns this file name, and SoundManager compares it against
			// game_kishin.
			bgmObject.name	= data[(int)no].fileName;
			playingBGMNo	= no;
		}
	}


	static public void SetVolume(float volume)
	{
		SetVolume(volume, 0);
	}

	/// <summary>
	/// With time 0, the SetVolume message sets the level and cancels any running fade. The Fade
	/// message that follows then finds its target equal to the current volume and returns.
	/// </summary>
	static public void SetVolume(float volume, float time)
	{
		if(bgmObject != null)
		{
			if(time == 0)
			{
				bgmObject.SendMessage("SetVolume", volume.ToString());
			}

			bgmObject.SendMessage("Fade", new string[]{time.ToString(), volume.ToString()});
		}

	}


	static public void FadeIn()
	{
		FadeIn(crossFadeTime);
	}

	static public void FadeIn(float time)
	{
		// After Stop or FadeOut playingBGMNo is Max and there is no track to fade in.
		if(playingBGMNo == List.Max)
		{
			return;
		}
		FadeIn(time, data[(int)playingBGMNo].volume);
	}

	static public void FadeIn(float time, float volume)
	{
		SetVolume(volume, time);
	}


	/// <summary>
	/// Resumes the existing object without changing playingBGMNo or volume.
	/// </summary>
	static public void Play()
	{
		if(bgmObject == null)
		{
			return;
		}
		SoundController	bgmController	= bgmObject.GetComponent<SoundController>();
		bgmController.Play();
	}

	static public void Pause()
	{
		if(bgmObject == null)
		{
			return;
		}
		SoundController	bgmController	= bgmObject.GetComponent<SoundController>();
		bgmController.Pause();
	}

	/// <summary>
	/// Clears playingBGMNo but keeps bgmObject, so PlayingName still returns its name. A later
	/// Play(List) fades out and destroys this object while it starts a new instance.
	/// </summary>
	static public void Stop()
	{
		playingBGMNo	= List.Max;

		if(bgmObject == null)
		{
			return;
		}
		SoundController	bgmController	= bgmObject.GetComponent<SoundController>();
		bgmController.Stop();
	}

	static public bool IsPlaying()
	{
		if(bgmObject == null)
		{
			return false;
		}
		SoundController	bgmController	= bgmObject.GetComponent<SoundController>();
		return bgmController.IsPlaying();
	}

	/// <summary>
	/// bgmObject is cleared at once while Destroy waits time seconds, so the fade can finish and
	/// later calls cannot touch the object. With time 0 the volume drops immediately and the object
	/// goes at the end of the frame.
	/// </summary>
	static public void FadeOut(float time)
	{
		playingBGMNo	= List.Max;
		if(bgmObject == null)
		{
			return;
		}
		SetVolume(0, time);
		Destroy(bgmObject, time);
		bgmObject	= null;
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Reads the live level, which may be partway through a fade.
	/// </summary>
	static public float GetVolume()
	{
		if(bgmObject == null)
		{
			return 0;
		}
		return bgmObject.GetComponent<AudioSource>().volume;
	}

	static public float GetVolume(List no)
	{
		return data[(int)no].volume;
	}

	static public float GetLength(List no)
	{
		return Sound.GetLength(data[(int)no], BGMRootPath);
	}

	static public string PlayingName()
	{
		return (bgmObject == null) ? string.Empty : bgmObject.name;
	}

}
