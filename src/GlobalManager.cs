using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

/// <summary>
/// The game controller of the game scenes. It asks for a game, answers the proposal, puts each
/// move from the server on the board and hands us the turn until the game ends. PositionManager
/// always shows our side at the bottom with '+' as ours, so when we play second every move is
/// turned round on the way in and back on the way out.
/// </summary>
public class GlobalManager : MonoBehaviour
{
	public enum State
	{
		NONE,
		STM,
		WAIT,
		END,
	}

	public static State GameSt { get; private set; }
	/// <summary>
	/// Set when a game ends, so the opening shows its result once.
	/// </summary>
	public static bool OpenWindow;

	static int? ply;
	static int? color;
	static List<string> moves = new List<string>();
	static string finishReason;

	enum EndState
	{
		None,
		Result,
		Revenge,
	}
	EndState endState = EndState.None;
	float endTime;
	GameObject cameraPulse;

	public static int? GetPly()
	{
		return ply;
	}

	public static int? GetColor()
	{
		return color;
	}

	/// <summary>
	/// Our legal moves, as PositionManager shows them.
	/// </summary>
	public static List<string> GetMoves()
	{
		return moves;
	}

	public static void Init()
	{
		GameSt = State.NONE;
		ply = null;
		color = null;
		moves = new List<string>();
		finishReason = null;
		Kishin.Init(0);
	}

	public static void SendMove(string move)
	{
		GameSt = State.WAIT;
		ply++; // our move: ChessClock swaps the clocks as the ply rises
		MyTcpip.Send(Turn(move.Split(' ')[0]) + ",T" + ChessClock.UseTime(0));
	}

	/// <summary>
	/// Ends the game from our side: "LOSE" resigns, "TIMEOUT LOSE" reports our time out and
	/// "DISCONNECT LOSE" gives up a lost connection. The result then comes from the server.
	/// </summary>
	public static void Finish(string reason)
	{
		if (GameSt == State.END)
		{
			return;
		}
		GameSt = State.END;
		finishReason = reason;
		if (reason.StartsWith("TIMEOUT"))
		{
			MyTcpip.Send("TIMEOUT");
		}
		else if (!reason.StartsWith("DISCONNECT"))
		{
			MyTcpip.Send("TORYO");
		}
		else
		{
			FindObjectOfType<GlobalManager>().GameEnd();
		}
	}

	/// <summary>
	/// Turns a move round for the second player: each square becomes 10-file/10-rank and the sign
	/// changes. Drops keep square 00; anything after the squares (piece, tags) is kept. The same
	/// turn takes a move in and out.
	/// </summary>
	public static string Turn(string move)
	{
		if (color != 1 || move.Length < 5)
		{
			return move;
		}
		int from = int.Parse(move.Substring(1, 2));
		int to = int.Parse(move.Substring(3, 2));
		if (from != 0)
		{
			from = (10 - from / 10) * 10 + (10 - from % 10);
		}
		to = (10 - to / 10) * 10 + (10 - to % 10);
		return (move[0] == '+' ? "-" : "+") + from.ToString("00") + to.ToString("00") + move.Substring(5);
	}

	void Start()
	{
		MyTcpip.AskGame();
	}

	void Update()
	{
		string msg;
		if (GameSt != State.END || endState == EndState.None)
		{
			if (MyTcpip.TryGet(out msg))
			{
				Receive(msg);
			}
		}
		UpdateEnd();
	}

	void Receive(string msg)
	{
		if (msg.StartsWith("GAME_START"))
		{
			string xml = msg.Substring(msg.IndexOf('<'));
			Native.SetGameInfo(xml);
			color = Global.gameInfo.playerTeban;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			XmlNode god = doc["root"][color == 0 ? "sente" : "gote"]["num_god"];
			Kishin.Init(god == null ? 0 : int.Parse(god.InnerText));
			StartCutIn cutIn = FindObjectOfType<StartCutIn>();
			if (cutIn != null)
			{
				cutIn.NextMode();
			}
			return;
		}
		if (msg == "TORYO")
		{
			return;
		}
		if (!msg.StartsWith("<"))
		{
			return;
		}
		XmlDocument doc2 = new XmlDocument();
		doc2.LoadXml(msg);
		XmlElement root = doc2["root"];
		if (root["moves_list"] != null)
		{
			if (GameSt != State.END)
			{
				ReceiveMove(root);
			}
		}
		else if (color == null)
		{
			// The proposal: agreed at once.
			MyTcpip.Send("AGREE");
		}
		else
		{
			Native.SetGameResultInfo(MyTcpip.GameID, msg);
			GameEnd();
		}
	}

	void ReceiveMove(XmlElement root)
	{
		PositionManager position = GameObject.Find("Position").GetComponent<PositionManager>();
		string prev = root["prev_move"].InnerText;
		bool ours = false;
		if (prev != "NULL" && prev != string.Empty)
		{
			prev = Turn(prev);
			ours = prev[0] == '+';
			if (ours)
			{
				// A move Kishin played for us: the piece is lifted first, as a player would.
				position.SendMessage("KishinMove", prev);
				Kishin.Moved();
			}
			else
			{
				ChessClock.ModifyHisTime(int.Parse(root["time_left"].InnerText));
			}
			position.Move(prev);
		}
		ply = int.Parse(root["ply"].InnerText);
		moves = root["moves_list"].InnerText.Split('|').Where(m => m != string.Empty).Select(Turn).ToList();
		GameSt = ours ? State.WAIT : State.STM;
		if (GameSt == State.STM && moves.Count == 0)
		{
			// No legal move on our turn: we are mated, or the try rule ended the game.
			Finish(position.IsTryState() ? "TRY LOSE" : "LOSE");
		}
	}

	/// <summary>
	/// We won unless we ended the game ourselves. A win shakes the camera; its end plays the win
	/// voice.
	/// </summary>
	void GameEnd()
	{
		bool win = finishReason == null;
		GameSt = State.END;
		endState = EndState.Result;
		endTime = Time.time;
		OpenWindow = true;
		if (win)
		{
			cameraPulse = new GameObject("CameraPulse");
			cameraPulse.AddComponent<CameraPulse>();
		}
		else if (finishReason.StartsWith("TIMEOUT"))
		{
			Voice.Play(Voice.List.Server_TIMEUP_LOSE);
		}
		else if (finishReason.StartsWith("DISCONNECT"))
		{
			Voice.Play(Voice.List.Server_DISCONNECT_LOSE);
		}
		else if (finishReason.StartsWith("TRY"))
		{
			Voice.Play(Voice.List.Server_TRY_LOSE);
		}
		else
		{
			switch (PracticeSetting.PracticeMode ? PracticeSetting.GetLevel() : PonanzaQuartette.Search.EvaluatorLevel.Normal)
			{
				case PonanzaQuartette.Search.EvaluatorLevel.Easy: Voice.Play(Voice.List.Lose_Easy); break;
				case PonanzaQuartette.Search.EvaluatorLevel.Hard: Voice.Play(Voice.List.Lose_Hard); break;
				default: Voice.Play(Voice.List.Lose_Normal); break;
			}
		}
	}

	/// <summary>
	/// After the result, the player is asked for another game: yes plays again, no goes back to
	/// the opening.
	/// </summary>
	void UpdateEnd()
	{
		switch (endState)
		{
			case EndState.Result:
				if (Time.time - endTime < 3f)
				{
					return;
				}
				if (cameraPulse != null)
				{
					Destroy(cameraPulse);
				}
				Native.Revenge();
				endState = EndState.Revenge;
				break;
			case EndState.Revenge:
				switch (Native.GetStatus())
				{
					case 0:
						endState = EndState.None;
						Application.LoadLevel("Opening");
						break;
					case 1:
						endState = EndState.None;
						OpenWindow = false;
						Application.LoadLevel(Application.loadedLevelName);
						break;
				}
				break;
		}
	}
}
