/*
 * Shows a shogi-style board and both stands as GameObjects and turns taps, drags and key presses
 * into moves. Board holds one PieceObject per square code (file*10 + rank), while Stand and
 * StandPieceNum hold the pieces in hand for each side. Update runs an InputState machine: SetFrom
 * lifts a piece and highlights targets, SetTo matches the target against GlobalManager.GetMoves(),
 * and SetChoice resolves a two-way choice. UnDo puts the lifted piece back. Move redraws the board
 * for any move string, whose character 0 is a side sign, 1–2 the from square ("00" for a drop),
 * 3–4 the to square and 5–6 the piece type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class PositionManager : MonoBehaviour {
	public GameObject Piece, PieceL, PieceChoice, PieceCounter, UtilityPurple, SimpleMove, GoodMove, FastMove, Capture, Promote, OuteStr, Waku, SelectMenu, UtilityBlack;
	public GameObject FlickPiece, IllegalFlickPiece;
	public Material PieceMaterial;
	GameObject lastMoveEffect;
	GameObject selectMenu;
	MeshRenderer toryoButtonMesh;
	[SerializeField]
	Mesh simpleMesh;

	/// <summary>
	/// One square or stand slot; pieceType is a two-letter code plus "_F", "_E" or "_L", and the
	/// "_L" form marks a lifted piece.
	/// </summary>
	private class PieceObject
	{
		internal GameObject go;
		internal GameObject counter;
		internal string pieceType;
	}

	/// <summary>
	/// Maps each piece type to a quad cut from one texture atlas; GeneratePieceMesh fills it and
	/// PieceInstantiate reads it.
	/// </summary>
	Dictionary<string, Mesh> pieceMesh;
	/// <summary>
	/// Meshes must exist and Board slots must be allocated before Initialize, because
	/// PieceInstantiate reads pieceMesh and writes into Board entries.
	/// </summary>
	void Start () {
		GeneratePieceMesh ();
		Board = new PieceObject[100];
		for (int i = 0; i < Board.Length; ++i)
			Board [i] = new PieceObject ();
		Initialize ();
		Stand = new List<PieceObject> [2];
		Stand [0] = new List<PieceObject> ();
		Stand [1] = new List<PieceObject> ();
		// In practice mode input is live at once; otherwise Update ignores everything until
		// CutinFinish is called.
		cutinFinish = PracticeSetting.PracticeMode;
	}

	/// <summary>
	/// Indexed by square code, so only indices 11–99 with a nonzero last digit are real squares;
	/// from code 0 means a drop.
	/// </summary>
	PieceObject[] Board;
	/// <summary>
	/// Index 0 is the '+' side, index 1 the other side, matching pieceColor in StandRefresh.
	/// </summary>
	List<PieceObject>[] Stand;
	float toryoButtonAlpha;

	/// <summary>
	/// Pieces in hand per type and side; StandRefresh rebuilds the visible stand from these counts,
	/// so they are the source of truth.
	/// </summary>
	Dictionary<string, int> StandPieceNum = new Dictionary<string, int> {
		{ "FU_F", 0},{ "FU_E", 0},{ "KY_F", 0},{ "KY_E", 0},{ "KE_F", 0},{ "KE_E", 0},{ "GI_F", 0},{"GI_E", 0},{"KI_F", 0},{"KI_E", 0},{ "KA_F", 0},{ "KA_E", 0},{"HI_F", 0},{ "HI_E", 0}
	};

	#region InputState
	/// <summary>
	/// Input stages: pick a piece, pick a target, pick between two moves, await the resign or
	/// Kishin dialog, or the menu is open.
	/// </summary>
	enum InputState {
		FromSt,
		ToSt,
		ChoiceSt,
		ToryoSt,
		KishinSt,
		ButtonSt
	}
	InputState inputState = InputState.FromSt;
	/// <summary>
	/// 0 when a stand piece is lifted, otherwise the board square it came from.
	/// </summary>
	int activePieceFrom;
	string activeDropPT;
	/// <summary>
	/// Candidate moves for the chosen target, set by SetTo and read later by SetChoice and
	/// getCastle.
	/// </summary>
	List<string> legalMoves;
	GameObject pieceChoice;
	GameObject flickPiece;
	#endregion InputState

	#region Input
	bool inputDown = false;
	bool inputUp = false;
	#endregion Input

	void Update () {

		if (!cutinFinish)
			return;

		if (GlobalManager.GameSt == GlobalManager.State.END)
			return;

		//駒の追従
		if(inputState == InputState.ToSt && Native.IsTablet() && onFlick) {
			Vector3 inputPos;
			if (Utility.GetGameViewInputPos (out inputPos)) {
				flickTime += Time.deltaTime;
				//駒
				if (flickPiece == null && flickTime >= 0.15f) {
					flickPiece = Instantiate<GameObject> (FlickPiece);
				}
				if (flickPiece != null)
					flickPiece.transform.position = InputToVector3 (inputPos) + Vector3.up * 0.01f + Vector3.forward * 0.05f;
			}
		}

		#region Toryo
		if (inputState == InputState.ToryoSt) {
			// The native dialog reports -1 while still open, 0 for cancel and 1 for confirm;
			// confirming here ends the game as "LOSE".
			switch (Native.GetStatus()) {
			case -1:
				return;	//continue
			case 0:
				Destroy (selectMenu);
				selectMenu = null;
				inputState = InputState.FromSt;
				return;
			case 1:
				Destroy (selectMenu);
				selectMenu = null;
				GlobalManager.Finish ("LOSE");
				return;
			default:
				throw new Exception ("??");
			}
		}
		#endregion Toryo

		#region Kishin
		if (inputState == InputState.KishinSt) {
			// Same dialog protocol as above; confirming runs Kishin.Run and returns to piece
			// selection.
			switch (Native.GetStatus()) {
			case -1:
				return;	//continue
			case 0:
				Destroy (selectMenu);
				selectMenu = null;
				inputState = InputState.FromSt;
				return;
			case 1:
				Destroy (selectMenu);
				selectMenu = null;
				Kishin.Run();
				inputState = InputState.FromSt;
				return;
			default:
				throw new Exception ("??");
			}
		}
		#endregion Kishin

		#region MenuButtonとセレクトメニューの生成
		// The menu prefab appears 0.15 s after entering ButtonSt; changeTime is reset when a tap
		// leaves ButtonSt.
		if (inputState == InputState.ButtonSt && selectMenu == null) {
			changeTime += Time.deltaTime;
			if (changeTime >= 0.15f) {
				selectMenu = Instantiate<GameObject> (SelectMenu);
			}
		}
		#endregion

		inputDown = Utility.GetMouseButtonDown (0);
		// A release counts only on tablets during a drag, which lets a piece be moved by dropping
		// it on the target square.
		inputUp = (Native.IsTablet() && Input.GetMouseButtonUp(0) && onFlick);

		// Ends the drag once the button is no longer held, so later releases are not treated as
		// drops.
		if (onFlick && !Input.GetMouseButton(0))
			onFlick = false;
		bool esc = (Input.GetKey (KeyCode.Menu) || Input.GetKey (KeyCode.Escape));

		//左クリック時
		if (inputDown || inputUp || esc)
		{
			Vector3 inputPos;
			if (!Utility.GetGameViewInputPos (out inputPos))
				return;

            // インフォ
            if (inputDown && inputPos.x > 0.81f && inputPos.y < 0.09f && inputState == InputState.FromSt)
            {
                // Bottom-right tap opens game info only from FromSt and once at least one ply has
                // been played.
                if (GlobalManager.GetPly() != null && GlobalManager.GetPly() >= 1)
                {
                    Log.IncData(Log.Name.ShowGameInfoRightDownCount);
                    Native.ShowGameInfo(false);
                    return;
                }
            }
			//枠の表示
			if (inputDown) {
				// The tap marker is shown before the turn check below, so it appears even when
				// input is otherwise ignored.
				if (GlobalManager.GetColor () != null) {
					GameObject waku = Instantiate<GameObject> (Waku);
					waku.transform.position = InputToVector3 (inputPos) + Vector3.up * 0.01f + Vector3.forward * 0.05f;
				}
			}

			// Everything after this acts only while GlobalManager reports STM and no Kishin run is
			// in progress.
			if (GlobalManager.GameSt != GlobalManager.State.STM || Kishin.IsRunning())
				return;

			#region Menu or ESC から　自殺ボタン
			// Menu key or a tap in the top-right corner; practice mode goes straight to the resign
			// dialog, else the menu overlay opens.
			if (inputState == InputState.FromSt && (Input.GetKey (KeyCode.Menu) || (inputDown && inputPos.x > 0.83f && inputPos.y > 0.84f))) {
				if (WebMediator.IsVisible ())
					return;
				if (PracticeSetting.PracticeMode) {
					inputState = InputState.ToryoSt;
					Native.ShowResignAlertDialog ();
					return;
				} else {
					inputState = InputState.ButtonSt;
					//ボタンの生成　				
					Log.IncData (Log.Name.MenuPushCount);
					Instantiate<GameObject> (UtilityBlack);
					return;
				}
			} 
			else if (inputState == InputState.FromSt && Input.GetKeyDown(KeyCode.Escape))
			{
				inputState = InputState.ToryoSt;
				Native.ShowResignAlertDialog ();
				return;
			}
            #endregion Menu or ESC 自殺ボタン

			#region ボタン押し
			if (inputDown || Input.GetKey(KeyCode.Escape)) {
				//押された後
				if (inputState == InputState.ButtonSt) {
					// Any tap or Escape while the menu is open is handled here and always leaves
					// ButtonSt, whether or not a button was hit.
					changeTime = 0.0f;

					// Squared-distance hit tests in normalized screen space: radius 0.2 around
					// (0.37, 0.65), needing at least one Kishin.GodPoint.
					float distance = (0.37f - inputPos.x) * (0.37f - inputPos.x) + (0.65f - inputPos.y) * (0.65f - inputPos.y);
					if (distance <= 0.04f && Kishin.GodPoint () >= 1) {
						inputState = InputState.KishinSt;
						Native.ShowKishiAlertDialog ();
						return;
					} 

					// Radius 0.15 around (0.28, 0.15) opens the resign dialog.
					distance = (0.28f - inputPos.x) * (0.28f - inputPos.x) + (0.15f - inputPos.y) * (0.15f - inputPos.y);
					if (distance <= 0.0225f) {
						inputState = InputState.ToryoSt;
						Native.ShowResignAlertDialog ();
						return;
					}
					// The info button at (0.72, 0.39) does not return, so the menu still closes
					// below.
					distance = (0.72f - inputPos.x) * (0.72f - inputPos.x) + (0.39f - inputPos.y) * (0.39f - inputPos.y);
					if (distance <= 0.0225f)
						Native.ShowGameInfo(false);


					inputState = InputState.FromSt;
					Destroy (selectMenu);
					selectMenu = null;
					return;
				}
			}
			#endregion

			switch (inputState) {
			case InputState.FromSt:
				if(inputDown) {
					SetFrom (inputPos);
					onFlick = true;
					flickTime = 0.0f;
					inputPosition = inputPos;
				}
				break;
			// Reached by a tap or by a drag release; the drag ghost is removed either way.
			case InputState.ToSt:
				SetTo (inputPos);
				onFlick = false;
				if (flickPiece != null) {
					Destroy (flickPiece);
					flickPiece = null;
				}
				break;
			case InputState.ChoiceSt:
				if (inputDown)
					SetChoice (inputPos);
				break;
			}
		}
	}

	public void CutinFinish()
	{
		cutinFinish = true;
	}

	/// <summary>
	/// Maps a normalized input to a square code, or -1 off the board. Example: (0.5, 0.5) gives
	/// file 9 - 4 = 5 and rank 9 - 5 = 4, so 54.
	/// </summary>
	int InputToFugou(Vector3 input) {
		if (input.x < 0.02167f || 0.9821f < input.x || input.y < 0.1108f || 0.8106f < input.y)
			return -1;
		int file = 9 - (int)((input.x - 0.02167f) / 0.96043f * 9);
		int rank = 9 - (int)((input.y - 0.1108f) / 0.6998f * 9);
		return file * 10 + rank;
	}

	/// <summary>
	/// With snap set, the point snaps to a square centre. Without it, the raw position is kept
	/// for distance checks. Below the board, rank 9.4 is the row where our stand pieces sit.
	/// </summary>
	Vector3 InputToVector3(Vector3 input, bool snap = true) {
		float file;
		float rank;
		if (snap) {
			file = 8 - (int)((input.x - 0.02167f) / 0.96043f * 9);
			rank = 8 - (int)((input.y - 0.1108f) / 0.6998f * 9);
		} else {
			file = 8f - (input.x - 0.02167f) / 0.96043f * 9;
			rank = 8f - (input.y - 0.1108f) / 0.6998f * 9;			
		}
		if (input.y < 0.1108f)
			rank = 9.4f;
		return FugouToVector3 (file, rank);
	}

	/// <summary>
	/// Square codes are 1-based; the 0-based file and rank are passed on. Example: 55 becomes (4,
	/// 4), so x = 0 and z = 0.28172.
	/// </summary>
	Vector3 FugouToVector3(int fugou) {
		int file = fugou / 10 - 1;
		int rank = fugou % 10 - 1;
		return FugouToVector3 (file, rank);
	}

	/// <summary>
	/// Takes 0-based and possibly fractional file and rank, so stand slots at rank 9.4 or -1.3 use
	/// the same mapping; y is fixed at 1.
	/// </summary>
	Vector3 FugouToVector3(float file, float rank) {
		float x = 0.68634f * (file - 4);
		float z = 0.7483f * (rank - 4) + 0.33172f - 0.05f;
		return new Vector3 (x, 1, z);
	}

	/// <summary>
	/// Sets up the start position with "_F" pieces on ranks 7–9 and "_E" pieces on ranks 1–3.
	/// </summary>
	void Initialize() {
		PieceInstantiate ("FU_F", 17);
		PieceInstantiate ("FU_F", 27);
		PieceInstantiate ("FU_F", 37);
		PieceInstantiate ("FU_F", 47);
		PieceInstantiate ("FU_F", 57);
		PieceInstantiate ("FU_F", 67);
		PieceInstantiate ("FU_F", 77);
		PieceInstantiate ("FU_F", 87);
		PieceInstantiate ("FU_F", 97);
		PieceInstantiate ("KY_F", 19);
		PieceInstantiate ("KY_F", 99);
		PieceInstantiate ("KE_F", 29);
		PieceInstantiate ("KE_F", 89);
		PieceInstantiate ("GI_F", 39);
		PieceInstantiate ("GI_F", 79);
		PieceInstantiate ("KI_F", 49);
		PieceInstantiate ("KI_F", 69);
		PieceInstantiate ("HI_F", 28);
		PieceInstantiate ("KA_F", 88);
		PieceInstantiate ("OU_F", 59);
		PieceInstantiate ("FU_E", 13);
		PieceInstantiate ("FU_E", 23);
		PieceInstantiate ("FU_E", 33);
		PieceInstantiate ("FU_E", 43);
		PieceInstantiate ("FU_E", 53);
		PieceInstantiate ("FU_E", 63);
		PieceInstantiate ("FU_E", 73);
		PieceInstantiate ("FU_E", 83);
		PieceInstantiate ("FU_E", 93);
		PieceInstantiate ("KY_E", 11);
		PieceInstantiate ("KY_E", 91);
		PieceInstantiate ("KE_E", 21);
		PieceInstantiate ("KE_E", 81);
		PieceInstantiate ("GI_E", 31);
		PieceInstantiate ("GI_E", 71);
		PieceInstantiate ("KI_E", 41);
		PieceInstantiate ("KI_E", 61);
		PieceInstantiate ("HI_E", 82);
		PieceInstantiate ("KA_E", 22);
		PieceInstantiate ("OU_E", 51);
	}
		
	/// <summary>
	/// Creates a normal piece and overwrites Board[fugou]; any GameObject already in that slot must
	/// be destroyed by the caller.
	/// </summary>
	void PieceInstantiate(string pieceType, int fugou) {
		GameObject go = Instantiate<GameObject> (Piece);
		go.GetComponent<MeshFilter> ().mesh = pieceMesh [pieceType];
		go.transform.position = FugouToVector3 (fugou);
		go.name = "piece" + pieceType + fugou;
		go.transform.parent = transform;
		Board [fugou].go = go;
		Board [fugou].pieceType = pieceType;
	}

	void SetFrom(Vector3 pos) {
		int fugou = InputToFugou (pos);
		// Off-board tap: the snapped point is compared exactly with stand slot positions, which
		// works because both come from FugouToVector3 with integer files at rank 9.4.
		if (fugou == -1) {
			pos = InputToVector3 (pos);
			foreach (PieceObject standPiece in Stand[0]) {
				if (standPiece.go.transform.position == pos) {
					activePieceFrom = 0;
					// The lifted stand piece keeps its slot and is only retextured as "_L"; UnDo
					// relies on finding that "_L" entry.
					activeDropPT = standPiece.pieceType.Substring (0, 2);
					string l_pieceType = activeDropPT + "_L";
					standPiece.go.SetTexture ("Pieces/" + l_pieceType);
					standPiece.go.GetComponent<MeshFilter> ().mesh = simpleMesh;
					standPiece.pieceType = l_pieceType;
					inputState = InputState.ToSt;
					// Drop targets are the "to" squares of every move with from "00" and the same
					// piece type; MyBlack highlights them.
					List<int> toPos = GlobalManager.GetMoves()
						.Where(m => m.Substring(1, 2) == "00" && m.Substring(5, 2) == activeDropPT)
						.Select(m => int.Parse(m.Substring(3, 2)))
						.ToList();
					MyBlack.Instance.Field(toPos);
					break;
				}
			}
		} else {
			// Empty squares and "_E" pieces cannot be picked up.
			if (Board [fugou].go == null || Board [fugou].pieceType [Board [fugou].pieceType.Length - 1] == 'E')
				return;
			// The square's piece is replaced by a raised PieceL object, so UnDo must recreate a
			// normal piece rather than move this one back.
			GameObject newgo = Instantiate<GameObject> (PieceL);
			string newpt = Board [fugou].pieceType.Substring (0, 2) + "_L";
			newgo.transform.position = Board [fugou].go.transform.position + Vector3.up;
			newgo.SetTexture ("Pieces/" + newpt);
			Destroy (Board [fugou].go);
			Board [fugou].go = newgo;
			Board [fugou].pieceType = newpt;
			activePieceFrom = fugou;
			inputState = InputState.ToSt;
			List<int> toPos = GlobalManager.GetMoves()
				.Where(m => int.Parse(m.Substring(1, 2)) == fugou)
				.Select(m => int.Parse(m.Substring(3, 2)))
				.ToList();
			MyBlack.Instance.Field(toPos);
		}
	}

	void SetTo(Vector3 pos) {
		int fugou = InputToFugou (pos);
		// Releasing a drag off the board keeps the selection; a tap off the board cancels it.
		if (fugou == -1) {
			if (inputUp)
				return;
			MyBlack.Instance.Reset ();
			UnDo ();
			return;
		}
		// Square codes are always two digits, so the six-character mask "00" + to + type lines up
		// with characters 1–6 of a drop move.
		if (activePieceFrom == 0) {
			string matchMask = "00" + fugou.ToString() + activeDropPT;
			legalMoves = GlobalManager.GetMoves()
				.Where(m => m.Substring(1, 6) == matchMask)
				.ToList();
		} else {
			// Releasing on the starting square keeps the piece lifted, so a plain tap-then-tap
			// still works.
			if (inputUp && activePieceFrom == fugou)
				return;
			string matchMask = activePieceFrom.ToString() + fugou.ToString();
			legalMoves = GlobalManager.GetMoves()
				.Where(m => m.Substring(1, 4) == matchMask)
				.ToList();
		}
		MyBlack.Instance.Reset ();
		// Two matches mean two moves share from and to, which SetChoice settles; more than two
		// throws.
		switch (legalMoves.Count) {
		case 0:
			UnDo ();
			break;
		case 1:
			Move (legalMoves[0]);
			GlobalManager.SendMove (legalMoves [0]);
			inputState = InputState.FromSt;
			break;
		case 2:
			// Clamps the choice popup off the board edge; for example a target of 19 becomes 28.
			int file = fugou / 10;
			int rank = fugou % 10;
			if (file == 1)
				file = 2;
			if (file == 9)
				file = 8;
			if (rank == 1)
				rank = 2;
			if (rank == 9)
				rank = 8;
			fugou = file * 10 + rank;
			pieceChoice = Instantiate<GameObject> (PieceChoice);
			pieceChoice.transform.position = FugouToVector3 (fugou) + Vector3.up * 2f;
			pieceChoice.SetTexture ("Pieces/" + Board [activePieceFrom].pieceType.Substring (0, 2) + "_CH");
			inputState = InputState.ChoiceSt;
			break;
		default:
			throw new Exception ();
		}
	}

	/// <summary>
	/// A tap 2.2 units or more from the popup centre is ignored and leaves the state at ChoiceSt.
	/// </summary>
	void SetChoice(Vector3 input) {
		Vector3 touchPos = InputToVector3 (input, false);
		Vector3 choicePos = pieceChoice.transform.position;
		float xdif = touchPos.x - choicePos.x;
		float zdif = touchPos.z - choicePos.z;
		float distance = Mathf.Sqrt (xdif * xdif + zdif * zdif);
		if (distance >= 2.2f) //選択した遺棄の外が押されたとき何もできなくする
			return;

		Dictionary<string, string> nariPair = new Dictionary<string, string> {
			{ "FU", "TO" },{ "KY", "NY" },{ "KE", "NK" },{ "GI", "NG" },{ "KA", "UM" },{ "HI", "RY" }
		};
		string pieceType = Board [activePieceFrom].pieceType.Substring (0, 2);
		// Taps from 0.4 left of the centre rightwards pick the paired type from nariPair; further
		// left keeps the original type.
		if (xdif >= -0.4f) {
			pieceType = nariPair [pieceType];
		}
		// Picks the first candidate whose first space-separated token contains the chosen
		// two-letter type.
		string move = legalMoves.Find (s => s.Split (' ') [0].Contains (pieceType));
		Destroy (pieceChoice);
		Move (move);
		GlobalManager.SendMove (move);
		inputState = InputState.FromSt;
	}

	/// <summary>
	/// Returns to FromSt and restores whichever piece SetFrom lifted; activePieceFrom selects stand
	/// or board.
	/// </summary>
	void UnDo() {
		inputState = InputState.FromSt;
		Utility.ResourcesUnload ();
		if (activePieceFrom == 0) {
			foreach (PieceObject standPiece in Stand[0]) {
				// Only the first "_L" stand piece is restored, getting its "_F" mesh and the
				// shared material back.
				if (standPiece.pieceType [standPiece.pieceType.Length - 1] == 'L') {
					string newpt = standPiece.pieceType.Substring (0, 2) + "_F";
					standPiece.pieceType = newpt;
					standPiece.go.GetComponent<MeshFilter> ().mesh = pieceMesh [newpt];
					standPiece.go.GetComponent<MeshRenderer>().material = PieceMaterial;
					break;
				}
			}
		} else {
			Destroy (Board [activePieceFrom].go);
			string newpt = Board [activePieceFrom].pieceType.Substring (0, 2) + "_F";
			PieceInstantiate (newpt, activePieceFrom);
		}
		return;
	}

	/// <summary>
	/// Lifts the "from" piece of a move the same way SetFrom does, but without changing input state
	/// or highlighting targets.
	/// </summary>
	void KishinMove(string move) {
		int fromPos = int.Parse (move.Substring (1, 2));
		if (fromPos == 0) {
			string standType = move.Substring (5, 2) + "_F";
			foreach (PieceObject standPiece in Stand [0]) {
				if (standPiece.pieceType == standType) {
					standType = move.Substring (5, 2) + "_L";
					standPiece.go.SetTexture ("Pieces/" + standType);
					standPiece.go.GetComponent<MeshFilter> ().mesh = simpleMesh;
					standPiece.pieceType = standType;
					return;
				}
			}
			// Reached only when no stand piece of the dropped type is present.
			throw new Exception ();
		} else {
			GameObject newgo = Instantiate<GameObject> (PieceL);
			string newpt = Board [fromPos].pieceType.Substring (0, 2) + "_L";
			newgo.transform.position = Board [fromPos].go.transform.position + Vector3.up;
			newgo.SetTexture ("Pieces/" + newpt);
			Destroy (Board [fromPos].go);
			Board [fromPos].go = newgo;
			Board [fromPos].pieceType = newpt;
		}
	}

	/// <summary>
	/// Applies any move, including the other side's: the stand is adjusted, the "from" object
	/// removed, a capture banked, and a new piece created at the target.
	/// </summary>
	public void Move(string move) {
		int fromPos = int.Parse (move.Substring (1, 2));
		int toPos = int.Parse (move.Substring (3, 2));
		// The sign in character 0 picks the side suffix, so the piece placed at the target always
		// belongs to the mover.
		string newpt = move.Substring (5, 2) + (move [0] == '+' ? "_F" : "_E");
		if (fromPos == 0) {	//駒台から
			StandRefresh (move, false);
		} else
			Destroy (Board [fromPos].go);
		// The stand is refreshed before the captured piece is destroyed and replaced, because
		// StandRefresh reads its type from Board[toPos].
		if (Board [toPos] != null && Board [toPos].go != null) {	//取った
			StandRefresh (move, true);
			Destroy (Board [toPos].go);
		}
		PieceInstantiate (newpt, toPos);
		MoveEffect (move, toPos);
	}

	/// <summary>
	/// Keeps one purple marker under the last moved piece; it reads Board[to], so Move must create
	/// the new piece first.
	/// </summary>
	void MoveEffect(string move, int to) {
		MyWWW.MoveEffect (move);
		if (lastMoveEffect != null)
			Destroy (lastMoveEffect);
		lastMoveEffect = Instantiate<GameObject> (UtilityPurple);
		lastMoveEffect.transform.position = Board [to].go.transform.position + new Vector3 (0f, -0.5f, 0.05f);
		// Tags in the move string are checked in this order, so a move tagged both BESTMOVE and
		// CHECK shows only the BESTMOVE effect.
		if (move.Contains ("BESTMOVE")) {
			SE.Play (SE.List.BestMove);
			var effect = Instantiate<GameObject> (SimpleMove);
			effect.transform.position = Board [to].go.transform.position + Vector3.up * 1f;
			effect.transform.localScale *= 3.5f;
		} else if (move.Contains ("CHECK")) {
			SE.Play (SE.List.BestMove);
			var effect = Instantiate<GameObject> (SimpleMove);
			effect.transform.position = Board [to].go.transform.position + Vector3.up * 1f;
			effect.transform.localScale *= 1.8f;
			effect = Instantiate<GameObject> (OuteStr);
			effect.transform.position = Board [to].go.transform.position + Vector3.up * 1.5f + Vector3.right * 0.05f;
			effect.transform.localScale *= 1.5f;
		} else if (move.Contains ("CAPTURE")) {
			SE.Play (SE.List.BestMove);
			var effect = Instantiate<GameObject> (Capture);
			effect.transform.position = Board [to].go.transform.position + Vector3.up * 1f;
		} else if (move.Contains ("PROMOTE")) {
			SE.Play (SE.List.BestMove);
			var effect = Instantiate<GameObject> (Promote);
			effect.transform.position = Board [to].go.transform.position + Vector3.up * 1f;
		} else if (GlobalManager.GameSt == GlobalManager.State.STM && ChessClock.UseTime(0) <= 3) {
			SE.Play (SE.List.PieceDrop);
			var effect = Instantiate<GameObject> (FastMove);
			effect.transform.position = Board [to].go.transform.position + Vector3.up * 1f;
		} else {
			SE.Play (SE.List.PieceDrop);
			var effect = Instantiate<GameObject> (SimpleMove);
			effect.transform.position = Board [to].go.transform.position + Vector3.up * 1f;
		}
	}

	/// <summary>
	/// Rebuilds the whole stand of the moving side: destroys all its objects, updates one count,
	/// then recreates one object per held type.
	/// </summary>
	void StandRefresh(string move, bool capture) {
		int pieceColor = move [0] == '+' ? 0 : 1;
		foreach (var standPiece in Stand [pieceColor]) {
			Destroy (standPiece.go);
			if (standPiece.counter != null)
				Destroy (standPiece.counter);
		}
		Stand [pieceColor].Clear ();

		string suffix = pieceColor == 0 ? "_F" : "_E";
		if (capture) {
			int pos = int.Parse (move.Substring (3, 2));
			string t = Board [pos].pieceType.Substring (0, 2);

			// Captured pieces are reduced to their base type with the mover's suffix; for example
			// "UM_E" taken by '+' adds one "KA_F". This keeps keys inside StandPieceNum.
			if (t == "TO") t = "FU";
			else if (t == "NY") t = "KY";
			else if (t == "NK") t = "KE";
			else if (t == "NG") t = "GI";
			else if (t == "UM") t = "KA";
			else if (t == "RY") t = "HI";

			t += suffix;
			++StandPieceNum [t];
		} else {
			// A drop removes one piece of the dropped type from the mover's count.
			string t = move.Substring (5, 2) + (move [0] == '+' ? "_F" : "_E");
			--StandPieceNum [t];
		}
		// Slots are filled by Stand count, so each held type gets the next free index in
		// StandPosition.
		foreach (var st in StandPieceNum) {
			int count = st.Value;
			string pt = st.Key;
			if (count == 0 || !pt.Contains(suffix))
				continue;

			float size;
			PieceObject standPiece = new PieceObject ();
			standPiece.go = Instantiate<GameObject> (Piece);
			standPiece.go.GetComponent<MeshFilter> ().mesh = pieceMesh [pt];
			standPiece.go.transform.position = StandPosition (pieceColor, Stand[pieceColor].Count, out size);
			standPiece.go.transform.localScale *= size;
			standPiece.pieceType = pt;
			// A count badge is added only for two or more pieces, placed 0.25 left and 0.25 toward
			// or away from the board depending on side.
			if (count > 1) {
				float z = pieceColor == 0 ? -0.25f : 0.25f;
				standPiece.counter = Instantiate<GameObject> (PieceCounter);
				standPiece.counter.name += count;
				standPiece.counter.transform.position = standPiece.go.transform.position + new Vector3 (-Mathf.Abs (z), 0.005f, z);
				var st_counter = standPiece.counter.GetComponent<SpriteText>();
				st_counter.Text = count.ToString ();
				st_counter.SetCharacterSize (0.3f);
			}
			Stand [pieceColor].Add (standPiece);
		}
	}

	/// <summary>
	/// The stand is laid out along x at rank 9.4 for us and -1.3 for the other side.
	/// </summary>
	Vector3 StandPosition(int color, int index, out float size) {
		size = 1f;
		int kinds = 0;
		float rank = color == 0 ? 9.4f : -1.3f;
		// Our side fills leftwards from file 8, one slot per index; the other side spaces slots
		// 0.95 apart from 1.5.
		float file = color == 0 ? 8 - index : index * 0.95f + 1.5f;
		if (color == 1)
			foreach (KeyValuePair<string, int> st in StandPieceNum) {
				if (st.Key.Contains ("_E") && st.Value >= 1)
					++kinds;
			}
		// Only the other side can reach kinds >= 5. Its stand then shrinks to 0.85 with spacing 0.73
		// so the pieces fit.
		if (kinds >= 5) {
			size = 0.85f;
			file = index * 0.73f + 1.5f;
		}
		return FugouToVector3 (file, rank);
	}

	/// <summary>
	/// Reads the first legal move from the last SetTo call and returns the part before '/' of the
	/// last tag that matches, or an empty string.
	/// </summary>
	string getCastle(string move) {
		string castle = string.Empty;
		foreach (var s in legalMoves[0].Split(' ')) {
			if (s.Contains ("M_") || s.Contains ("Y_") || s.Contains ("O1_") || s.Contains ("O2_") || s.Contains ("O3_")) {
				castle = s.Split ('/') [0];
			}
		}
		return castle;
	}

	/// <summary>
	/// Cuts 28 quads from a grid of 8 columns by 4 rows (w = 0.125, h = 0.25) in list order.
	/// </summary>
	void GeneratePieceMesh() {
		//メッシュの作成
		if (pieceMesh == null) {
			pieceMesh = new Dictionary<string, Mesh>();
			string[] pieceList = { "TO_E", "NY_E", "NK_E", "NG_E", "UM_E", "RY_E", "FU_E", "KY_E", "KE_E", "GI_E", "KI_E", "KA_E", "HI_E", "OU_E", "TO_F", "NY_F", "NK_F", "NG_F", "UM_F", "RY_F", "FU_F", "KY_F", "KE_F", "GI_F", "KI_F", "KA_F", "HI_F", "OU_F" };//生成したい順
			float u = 0f; 
			float v = 0f; 
			float w = 0.125f;
			float h = 0.25f;
			for (int i = 0; i < pieceList.Length; ++i) {
				var mesh = Utility.CreateMeshPlane (5f, u, v, w, h);
				pieceMesh.Add (pieceList[i], mesh);
				u += w;
				// Rows 0 and 2 skip column 4 and wrap after column 6, for example "NK_E" at u
				// 0.625; rows 1 and 3 fill all 8 columns.
				if (i == 3 || i == 17)
					u += w;
				else if (i == 5 || i == 19 || i == 13) {
					u = 0f;
					v += h;
				}
			}
		}
	}

	bool onFlick;
	float changeTime;
	Vector3 inputPosition;

	float flickTime;

	bool cutinFinish = false;

	/// <summary>
	/// True when a king code stands on the far central square of the opposing side.
	/// </summary>
	public bool IsTryState() {
		if (Board [51].pieceType == "OU_F") //5一に先手玉
			return true;
		if (Board [59].pieceType == "OU_E") //5九に後手玉
			return true;
		return false;
	}
}
