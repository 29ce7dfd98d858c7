using UnityEngine;

/// <summary>
/// Base of BGM, SE and Voice: the sound table entry and the plain one-shot player they share.
/// </summary>
public class Sound : MonoBehaviour
{
	public class SoundData
	{
		public SoundData(string fileName)
		{
			Init(fileName, false, GetDefVolume());
		}

		public SoundData(string fileName, bool loop)
		{
			Init(fileName, loop, GetDefVolume());
		}

		public SoundData(string fileName, bool loop, float volume)
		{
			Init(fileName, loop, volume);
		}

		/// <summary>
		/// Called by every constructor, before the derived constructor's body runs.
		/// </summary>
		protected virtual void Init(string fileName, bool loop, float volume)
		{
			this.fileName = fileName;
			this.loop = loop;
			this.volume = volume;
		}

		/// <summary>
		/// The volume of an entry built without one.
		/// </summary>
		protected virtual float GetDefVolume()
		{
			return 1f;
		}

		/// <summary>
		/// Path under the Resources root, without the root path given when it is played.
		/// </summary>
		public string fileName { get; private set; }

		public bool loop { get; private set; }

		public float volume { get; set; }
	}

	/// <summary>
	/// Plays the clip at rootPath + data.fileName on a new GameObject named after the file; the
	/// object is destroyed when the clip ends, unless it loops. Gives null when there is no such
	/// clip.
	/// </summary>
	static public GameObject PlayOneShot(SoundData data, string rootPath)
	{
		AudioClip clip = LoadClip(rootPath + data.fileName);
		if(clip == null)
		{
			return null;
		}
		return Play(data.fileName, clip, data.volume, data.loop);
	}

	static public GameObject PlayOneShot(AudioClip clip, float volume)
	{
		if(clip == null)
		{
			return null;
		}
		return Play(clip.name, clip, volume, false);
	}

	/// <summary>
	/// Length in seconds of the clip at rootPath + data.fileName, 0 when there is none.
	/// </summary>
	static public float GetLength(SoundData data, string rootPath)
	{
		AudioClip clip = LoadClip(rootPath + data.fileName);
		return (clip == null) ? 0f : clip.length;
	}

	/// <summary>
	/// Pitch factor of the n-th white key above the base note (0 is the base note itself, 7 the
	/// octave above).
	/// </summary>
	static public float GetPitchWhite(int n)
	{
		int octave = (n >= 0) ? n / whiteKeys.Length : (n + 1) / whiteKeys.Length - 1;
		int key = n - octave * whiteKeys.Length;
		int semitone = octave * 12 + whiteKeys[key];
		return Mathf.Pow(2f, semitone / 12f);
	}

	/// <summary>
	/// Semitones above the base note of the white keys in one octave.
	/// </summary>
	static readonly int[] whiteKeys = { 0, 2, 4, 5, 7, 9, 11 };

	/// <summary>
	/// The clip itself, or the clip of a prefab's AudioSource when the path holds a prefab.
	/// </summary>
	static AudioClip LoadClip(string path)
	{
		AudioClip clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if(clip == null)
		{
			GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
			if(prefab != null)
			{
				AudioSource source = prefab.GetComponent<AudioSource>();
				if(source != null)
				{
					clip = source.clip;
				}
			}
		}
		return clip;
	}

	static GameObject Play(string name, AudioClip clip, float volume, bool loop)
	{
		GameObject obj = new GameObject(name);
		AudioSource source = obj.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.loop = loop;
		source.Play();
		if(!loop)
		{
			Destroy(obj, clip.length);
		}
		return obj;
	}
}
