/*
 * Chooses the in-game background music each frame from the game state, and in practice mode plays
 * the opening voices. Update calls BGM.Play every frame and relies on BGM ignoring a request for
 * the track already playing. The track therefore changes only when the ply range or the kishin
 * state changes. Once the game has ended, Update does nothing and the last track is left as it is.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	private bool	startVoicePlayed;
	/// <summary>
	/// -1 means no follow-up voice is pending; otherwise it holds the time the side voice began.
	/// </summary>
	private float	startVoiceTime	= -1;

	// Use this for initialization
	void Start () {
		// Resets BGM's current track, so the first in-game Play starts its track even if that
		// track was already playing.
		BGM.Stop();
	}

	void Update()
	{
		if(GlobalManager.GameSt == GlobalManager.State.END)
		{
			return;
		}

		int?	plyCount	= GlobalManager.GetPly();
		int?	color		= GlobalManager.GetColor();
		if(color != null && plyCount != null && PracticeSetting.PracticeMode == true)
		{
			// After 3 s, color 0 selects the sente voice and any other value the gote voice. The
			// start voice follows 1 s later, and resetting startVoiceTime to -1 keeps it from
			// repeating.
			if(!startVoicePlayed && Time.time > 3f)
			{
				Voice.Play((color == 0) ? Voice.List.Start_sente : Voice.List.Start_gote);
				startVoicePlayed	= true;
				startVoiceTime		= Time.time;
			}
			else if(startVoiceTime != -1 && Time.time - startVoiceTime >= 1.0f)
			{
				Voice.Play(Voice.List.Start_start);
				startVoiceTime		= -1;
			}
		}

		// Returning here keeps the ply-based choice below from switching away from the kishin
		// track in the same frame.
		if(Kishin.IsRunning())
		{
			BGM.Play(BGM.List.GameKishin);
			return;
		}

		// A ply of 60 plays the mid-game track, and any ply above 80 plays the end track. A null
		// count fails every test, because the lifted <= gives false. Up to ply 45, the start track
		// is chosen only when leaving the kishin track or in practice mode.
		if(plyCount != null && plyCount <= 45)
		{
			if(BGM.PlayingName() == "game_kishin" || PracticeSetting.PracticeMode == true)
			{
				BGM.Play(BGM.List.GameStart);
			}
		}
		else if(plyCount <= 80)
		{
			// 中盤
			BGM.Play(BGM.List.GameMid);
		}
		else if(plyCount != null)
		{
			// 終盤
			BGM.Play(BGM.List.GameEnd);
		}
	}
}
