/*
 * Plays one-shot sound effects from Music/se/, chosen by List index into SEData or given by file
 * name. Most overloads hand a SoundData to Sound.PlayOneShot. The pitch overload instead loads the
 * clip itself and plays it on a temporary object that destroys itself when playback ends.
 */
using System;
using UnityEngine;

public class SE : Sound
{
	/// <summary>
	/// Values index SEData, so both must keep the same order.
	/// </summary>
	public enum List
	{
		PieceDrop,
		BestMove,
		Thunder_1,
		Thunder_2,
		ChessSound,
		pi0,
		pi1,
		pi2,
		pi3,
		Shine,
		Max	// 必ず一番下に配置すること
	}

	private class SoundSEData : Sound.SoundData
	{
		public SoundSEData(string fileName)
			: base(fileName)
		{}
		public SoundSEData(string fileName, bool loop)
			: base(fileName, loop)
		{}
		public SoundSEData(string fileName, bool loop, float volume)
			: base(fileName, loop, volume)
		{}

		public const float defVolume = 0.5f;

		protected override float GetDefVolume()
		{
			return defVolume;
		}
	}

	static private Sound.SoundData[] SEData =
	{
		new Sound.SoundData("piece_drop", false, 0.25f),
		new Sound.SoundData("best_move", false, 1f),
		new Sound.SoundData("thunder_1", false, 0.5f),
		new Sound.SoundData("thunder_2", false, 0.25f),
		new Sound.SoundData("chess_sound", false, 1f),
		new Sound.SoundData("pi0", false, 0.5f),
		new Sound.SoundData("pi1", false, 0.5f),
		new Sound.SoundData("pi2", false, 0.5f),
		new Sound.SoundData("pi3", false, 0.5f),
		new Sound.SoundData("shine", false, 1f),
	};

	static private string SERootPath = "Music/se/";


	static private void Play(SoundData data)
	{
		Sound.PlayOneShot(data, SERootPath);
	}

	static public void Play(string fileName)
	{
		Play(fileName, 0.5f);
	}

	/// <summary>
	/// Plays a file that is not in the table; Play(string) uses volume 0.5.
	/// </summary>
	static public void Play(string fileName, float volume)
	{
		Play(new SoundData(fileName, false, volume));
	}

	static public void Play(List no)
	{
		Play(SEData[(int)no]);
	}

	/// <summary>
	/// Builds a new SoundData that copies the name and loop flag, so the shared SEData entry keeps
	/// its own volume.
	/// </summary>
	static public void Play(List no, float volume)
	{
		Sound.SoundData data = SEData[(int)no];
		Play(new Sound.SoundData(data.fileName, data.loop, volume));
	}

	static public float GetLength(List no)
	{
		return Sound.GetLength(SEData[(int)no], SERootPath);
	}

	/// <summary>
	/// Returns the AudioSource so the caller can adjust it during playback. Returns null when
	/// loading or playing throws, for example when no clip is found.
	/// </summary>
	static public AudioSource Play(List no, float volume, float pitch)
	{
		Sound.SoundData data = SEData[(int)no];
		try
		{
			AudioClip	clip	= Resources.Load(SERootPath + data.fileName) as AudioClip;
			return PlayClipAtPoint(clip, Vector3.zero, volume, pitch);
		}
		catch(System.Exception)
		{
			return null;
		}
	}


	/// <summary>
	/// Pitch scales the playing time: a 2-second clip at pitch 2 ends after 1 second, and that is
	/// the delay given to Destroy.
	/// </summary>
	static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch)
	{
		GameObject	obj	= new GameObject(clip.name);
		obj.transform.position = position;
        AudioSource source = (AudioSource)obj.AddComponent("AudioSource");
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play ();
		// The object is destroyed once the clip has played at this pitch.
		Destroy(obj, clip.length / pitch);
		return source;
	}
}
