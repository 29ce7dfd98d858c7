/*
 * Drives one AudioSource through SendMessage calls whose numbers arrive as strings and are read
 * with float.Parse. Fade starts a linear volume ramp, SetVolume sets the level and stops any ramp,
 * and SetLoopBackTime sets a loop point. Update advances the ramp each frame. After the clip has
 * passed the loop point once, Update moves any earlier playback position back to that point.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
	float	targetVolume;
	float	startVolume;
	bool	fade;
	float	fadeTime;
	float	time;
	AudioSource	_audioSource;
	/// <summary>
	/// Looks up the AudioSource on first use and caches it.
	/// </summary>
	AudioSource audioSource
	{
		get
		{
			if(_audioSource == null)
			{
				_audioSource = this.GetComponent<AudioSource>();
			}
			return _audioSource;
		}

		set
		{
			_audioSource = value;
		}
	}


	float	loopBackTime;
	/// <summary>
	/// Set once playback has passed loopBackTime; until then the intro plays normally.
	/// </summary>
	bool	isLooped;

	// Update is called once per frame
	void Update () {
		if(fade)
		{
			time += Time.deltaTime;
			if(time < fadeTime)
			{
				// Linear interpolation: fading from 0 to 0.5 over 2 s, after 1 s the rate is 0.5
				// and the volume 0.25.
				float rate = time / fadeTime;
				float volume = startVolume * (1f - rate) + targetVolume * rate;
				audioSource.volume = volume;
			}
			else
			{
				fade = false;
				audioSource.volume = targetVolume;
			}
		}

		if(loopBackTime != 0)
		{
			if(!isLooped)
			{
				if(audioSource.time > loopBackTime)
				{
					isLooped = true;
				}
			}
			else if(audioSource.time < loopBackTime)
			{
				audioSource.time = loopBackTime;
			}
		}
	}

	/// <summary>
	/// data is {fade seconds, target volume}. A call is dropped while a fade is running. A target
	/// equal to the current volume does nothing, and a time of 0 or less sets the volume at once.
	/// </summary>
	void Fade(string[] data)
	{
		if(!fade)
		{
			startVolume	= audioSource.volume;
			targetVolume	= float.Parse(data[1]);
			if(targetVolume == startVolume)
			{
				return;
			}
			fadeTime	= float.Parse(data[0]);
			if(fadeTime <= 0)
			{
				audioSource.volume = targetVolume;
				return;
			}
			fade		= true;
			time		= 0;
		}
	}

	public void Stop()
	{
		audio.Stop();
	}

	public void Pause()
	{
		audio.Pause();
	}

	public void Play()
	{
		audio.Play();
	}

	void SetVolume(string data)
	{
		audioSource.volume = float.Parse(data);
		fade = false;
	}

	void SetLoopBackTime(string data)
	{
		loopBackTime	= float.Parse(data);
	}

	public bool IsPlaying()
	{
		return audioSource.isPlaying;
	}
}
