using UnityEngine;

/// <summary>
/// Steps the game start cut-in on by the beat of its music once the game has started: one stage
/// every four beats until the cut-in ends and hands over to the board.
/// </summary>
public class CutInManager : MonoBehaviour
{
	[SerializeField]
	private int beats = 4;

	private StartCutIn cutIn;
	private float time;

	void Start()
	{
		cutIn = GetComponent<StartCutIn>() ?? (StartCutIn)FindObjectOfType(typeof(StartCutIn));
	}

	void Update()
	{
		if (cutIn == null || GlobalManager.GetColor() == null)
		{
			return;
		}
		time += Time.deltaTime;
		if (time >= beats * 60f / cutIn.bpm)
		{
			time = 0;
			cutIn.NextMode();
		}
	}
}
