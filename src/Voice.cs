/*
 * Plays character voice lines one at a time; each overload that starts a voice here calls
 * StopVoice first. Values up to DownLoadStart play from voiceData, whose file names get a folder
 * chosen by their table position as the array is built. Later List values go to
 * MyWWW.DownLoadSound as a zero-based download number, and PlayDownLoadNow maps that number back
 * to its voiceData entry. Playing by file name or by AudioClip bypasses the table.
 */
using UnityEngine;

public class Voice : Sound
{
	/// <summary>
	/// Values index voiceData. Each *Start marker equals the previous section's last value, so
	/// numbering continues without gaps: System_kishin 0, Server entries 1 to 8, Start_start 9 to
	/// Start_gote 11, and Win_Easy 12 to Login_LongTimeAgo 32; Max is 34.
	/// </summary>
	public enum List
	{
		SystemStart = -1,		// システム（ここから）
		System_kishin,			// mp3
		SystemEnd,				// システム（ここまで）

		ServerStart = SystemEnd - 1,			// c#側定型文（ここから）
		Server_TIMEUP_LOSE,
		Server_TIMEUP_WIN,
		Server_TRY_LOSE,
		Server_TRY_WIN,
		Server_OUTESENNITI_LOSE,
		Server_OUTESENNITI_WIN,
		Server_DISCONNECT_LOSE,
		Server_DISCONNECT_WIN,
		ServerEnd,				// c#側定型文（ここまで）

		StartStart = ServerEnd - 1,				// 対局開始（ここから）
		Start_start,
		Start_sente,
		Start_gote,
		StartEnd,				// 対局開始（ここまで）

		DownLoadStart = StartEnd - 1,			// 新規ダウンロード（ここから）
		// 勝敗
		Win_Easy,
		Win_Normal,
		Win_Hard,
		Lose_Easy,
		Lose_Normal,
		Lose_Hard,
		Lose_Nebari,
		Lose_Tekitou,

		// その他
		Draw,
		No_Game,
		Kishin_Come,
		Kishin_NotCome,
		Kishin_Escape,
		Kishin_Full,
		Gradeup,// Q_GRADEUP 級上がり
		Rankup_1st,// Q_0RANKUP	初段
		Rankup,// Q_RANKUP	以後
		Rankup_Soon_1st ,// Q_X0RANKUP 初段もうすぐ
		Rankup_Soon,// Q_XRANKUP 以後もうすぐ
		Gradeup_Soon,// Q_XGRADEUP 級上がりもうすぐ
		Login_LongTimeAgo,// Q_ONEMONT 久しぶり
		DownLoadEnd,			// 新規ダウンロード（ここまで）

		RequestVoiceStart = DownLoadEnd - 1,		// 要求ダウンロード（ここから）
		RequestVoiceEnd,		// 要求ダウンロード（ここまで）

		Max,	// 必ず一番下に配置すること
	}

	private class SoundVoiceData : Sound.SoundData
	{
		public SoundVoiceData(string fileName)
			: base(fileName)
		{}
		public SoundVoiceData(string fileName, bool loop)
			: base(fileName, loop)
		{}
		public SoundVoiceData(string fileName, bool loop, float volume)
			: base(fileName, loop, volume)
		{}

		/// <summary>
		/// Counts Init calls across all SoundVoiceData objects. It matches an entry's index only
		/// while entries are created in voiceData order and no other SoundVoiceData is made.
		/// </summary>
		static int	no = 0;
		protected override void Init(string fileName, bool loop, float volume)
		{
			string	path	= string.Empty;
			// The bounds are the section ends in List; for example, entry 9 ("start") falls in the
			// start folder.
			if(no < (int)List.SystemEnd)
			{
				path = systemPath;
			}
			else if(no < (int)List.ServerEnd)
			{
				path = serverPath;
			}
			else if(no < (int)List.StartEnd)
			{
				path = startPath;
			}
			else if(no < (int)List.DownLoadEnd)
			{
				path = downloadPath;
			}

			// For example, kishin becomes Music/voice/system/kishin and 01 becomes
			// Music/voice/download/01. A position of 33 or more keeps the bare name.
			fileName	= path + fileName;

			base.Init(fileName, loop, volume);
			no++;
		}

		public const float defVolume = 1.0f;
		protected override float GetDefVolume()
		{
			return defVolume;
		}
	}

	static private string voiceRootPath = "Music/voice/";
	static	private string	systemPath	= voiceRootPath + "system/";
	static	private string	serverPath	= systemPath + "server/";
	static	private string	godPath		= voiceRootPath + "god/";
	static	private string	startPath	= godPath + "start/";
	static	private string	downloadPath= voiceRootPath + "download/";

	/// <summary>
	/// Holds 33 entries, one for each List value from 0 to 32; their order sets each file's folder
	/// through the counter in Init.
	/// </summary>
	static private SoundVoiceData[] voiceData =
	{
		new SoundVoiceData("kishin"),
		new SoundVoiceData("TIMEUP_LOSE"),	// SERVER_TIMEUP_LOSE
		new SoundVoiceData("TIMEUP_WIN"),	// SERVER_TIMEUP_WIN
		new SoundVoiceData("try_lose"),		// SERVER_TRY_LOSE
		new SoundVoiceData("try_win"),		// SERVER_TRY_WIN
		new SoundVoiceData("oute_sennichi_lose"),// SERVER_OUTESENNITI_LOSE
		new SoundVoiceData("oute_sennichi_win"),// SERVER_OUTESENNITI_WIN
		new SoundVoiceData("disconnect_lose"),// SERVER_DISCONNECT_LOSE
		new SoundVoiceData("disconnect_win"),// SERVER_DISCONNECT_WIN
		new SoundVoiceData("start"),		// GOD_START
		new SoundVoiceData("sente"),		// GOD_SENTE
		new SoundVoiceData("gote"),		// GOD_GOTE
		new SoundVoiceData("01"),
		new SoundVoiceData("02"),
		new SoundVoiceData("03"),
		new SoundVoiceData("04"),
		new SoundVoiceData("05"),
		new SoundVoiceData("06"),
		new SoundVoiceData("07"),
		new SoundVoiceData("08"),
		new SoundVoiceData("09"),
		new SoundVoiceData("10"),
		new SoundVoiceData("11"),
		new SoundVoiceData("12"),
		new SoundVoiceData("13"),
		new SoundVoiceData("14"),
		new SoundVoiceData("15"),
		new SoundVoiceData("16"),
		new SoundVoiceData("17"),
		new SoundVoiceData("18"),
		new SoundVoiceData("19"),
		new SoundVoiceData("20"),
		new SoundVoiceData("21"),
	};

	/// <summary>
	/// The object of the voice now playing; StopVoice destroys it before the next one starts.
	/// </summary>
	static GameObject	voiceObject	= null;

	// 再生 Prefab
	static private void Play(SoundData data)
	{
		// 他のボイスを止める
		StopVoice();

		// ボイスを再生
		voiceObject	= Sound.PlayOneShot(data, string.Empty);
		Resources.UnloadUnusedAssets();
	}


	static public void Play(string fileName)
	{
		Play(fileName, 1);
	}
	/// <summary>
	/// The name is relative to Music/voice/, for example system/kishin, because Play(SoundData)
	/// passes an empty root path.
	/// </summary>
	static public void Play(string fileName, float volume)
	{
		Play(new SoundData(voiceRootPath + fileName, false, volume));
	}


	/// <summary>
	/// Values up to DownLoadStart (11) play from voiceData. Above it the download number is no
	/// minus 12, so Win_Easy gives 0 and Login_LongTimeAgo gives 20.
	/// </summary>
	static public void Play(List no)
	{
		if(no <= List.DownLoadStart)
		{
			// Plefabから再生
			Play(voiceData[(int)no]);
		}
		else
		{
			// WWWオブジェクトを使ってダウンロード、再生
			int	dlNo	= no - List.DownLoadStart - 1;
			MyWWW.DownLoadSound(dlNo);
		}
	}

	/// <summary>
	/// Always reads voiceData and never takes the download path.
	/// </summary>
	static public void Play(List no, float volume)
	{
		Sound.SoundData data = voiceData[(int)no];
		data.volume = volume;
		Play(data);
	}

	/// <summary>
	/// Reverses the mapping in Play(List): download number 0 plays voiceData[12], the 01 entry.
	/// </summary>
	static public void PlayDownLoadNow(int no)
	{
		Play(voiceData[no + (int)List.DownLoadStart + 1]);
	}


	static public void TitleCall()
	{
	}


	/// <summary>
	/// The empty root works because voiceData names already include their folders.
	/// </summary>
	static public float GetLength(List no)
	{
		return Sound.GetLength(voiceData[(int)no], string.Empty);
	}


	// AudioClip
	static public void PlayOneShot(AudioClip clip)
	{
		PlayOneShot(clip, 1f);
	}

	static public void PlayOneShot(AudioClip clip, float volume)
	{
		// 他のボイスを止める
		StopVoice();

		// ボイスを再生
		voiceObject	= Sound.PlayOneShot(clip, volume);
	}

	/// <summary>
	/// Destroys the object only when it is active, then clears the field so the next call sees no
	/// voice.
	/// </summary>
	static void StopVoice()
	{
		if(voiceObject != null && voiceObject.active)
		{
			// 前回のボイスを止める
			Destroy(voiceObject);
			voiceObject	= null;
		}
	}
}
