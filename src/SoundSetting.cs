/*
 * Shows and toggles the music setting, where a BgmState of 0 means on. Start clears any music and
 * applies the stored state. SetSoundState flips the setting, plays a short confirming sound and
 * applies the state again. Applying the state starts a random matching track when no music object
 * exists and resumes the current one otherwise.
 */
using UnityEngine;

public class SoundSetting : MonoBehaviour
{
	MeshRenderer	mr;
	void Start()
	{
		mr	= GetComponent<MeshRenderer>();

		// A 0 fade removes the previous track at once, so ChangeSoundState finds no music object.
		BGM.FadeOut(0);

		ChangeSoundState();
	}

	void OnDestroy()
	{
		BGM.FadeOut(0);
	}

	void PlaySettingBGM()
	{
		// _Matching_End is 5 and the upper bound is exclusive, so this picks Matching1 to
		// Matching7 and never MatchingFriend.
		int rnd	= UnityEngine.Random.Range(0, (int)BGM.List._Matching_End);
		BGM.Play((BGM.List)rnd);
	}


	bool GetBgmState()
	{
		return GameSetting.Config.GetData(GameSetting.Config.Name.BgmState) == 0;
	}

	void SetSoundState()
	{
		const bool	toggle	= true;

		bool		isBgmOn	= GetBgmState();
		// XOR with true flips the flag, which is then stored as 0 for on and 1 for off.
		isBgmOn				^= toggle;
		GameSetting.Config.SetData(GameSetting.Config.Name.BgmState, isBgmOn ? 0 : 1);

		if(isBgmOn)
		{
			SE.Play(SE.List.pi3, 1f, Sound.GetPitchWhite(2));
		}
		else
		{
			SE.Play(SE.List.pi0, 1f, Sound.GetPitchWhite(0));
		}

		ChangeSoundState();
	}

	void ChangeSoundState()
	{
		if(GetBgmState())
		{
			mr.enabled	= true;
			if(string.IsNullOrEmpty(BGM.PlayingName()))
			{
				PlaySettingBGM();
			}
			else
			{
				// Resumes the paused object instead of starting a new track.
				BGM.Play();
			}
		}
		else
		{
			mr.enabled = false;
			BGM.Pause();
		}
	}
}
