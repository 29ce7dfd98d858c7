/*
 * Stands in for a game server by answering client commands locally with a shogi engine and queuing
 * the replies for polling. Send interprets each client message. ASKGAME resets the game and queues
 * a match proposal, and AGREE queues the start notice and runs the first Search. A move is
 * appended to the shared CSA history, and TORYO records the human's loss. Search lets the engine
 * answer, then queues an XML state holding the legal moves, ply and time left. All state is static
 * and shared, and ASKGAME must come first because it builds the xml that later replies reuse.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using PonanzaQuartette;
using PonanzaQuartette.Search;

/// <summary>
/// Tcpipクラスのダミー
/// </summary>
public class MyDummyTcpip
{
	/// <summary>
	/// Opponent label in the form "name(dan)", built by LoadXml and inserted into the guest victory
	/// messages in Toryo.
	/// </summary>
	static string ponaData;
	/// <summary>
	/// Outgoing messages kept in the order they were produced; TryGet hands them out first-in
	/// first-out.
	/// </summary>
	static Queue<string> serverMessage=new Queue<string>();
	/// <summary>
	/// Move history as CSA moves, each followed by '|'. The whole string is passed to the engine
	/// every time, and ASKGAME resets it to empty.
	/// </summary>
	static string csa;
	/// <summary>
	/// Starts at 0 when the human moves first and at 1 otherwise. Each Search adds 2, so the value
	/// keeps the parity of the human's side.
	/// </summary>
	static int gamePly;
	static bool humanIsBlack;
	/// <summary>
	/// Match description built by LoadXml and resent in the proposal, game start and resignation
	/// messages.
	/// </summary>
	static XmlDocument xml;

	/// <summary>
	/// 新しいデータを取得する
	/// </summary>
	public static bool TryGet(out string msg)
	{
		// On false, msg is left null.
		msg = null;
		if (serverMessage.Count == 0)
			return false;
		msg = serverMessage.Dequeue();
		return true;
	}

	public static void Send(string msg)
	{
		var opts = msg.Split(' ');
		// Only the first space-separated token is compared, so ASKGAME and AGREE may carry extra
		// arguments.
		if (opts[0] == "ASKGAME")
		{
			Config.Level = PracticeSetting.GetLevel();

			csa = string.Empty;
			// Next(3) yields 0, 1 or 2, so the human gets the first move in two of every three
			// games on average.
			humanIsBlack = !(new System.Random().Next(3) == 0);
			gamePly = humanIsBlack ? 0 : 1;

			// 定跡ロード
			new Engine().Search(string.Empty);

			// LoadXml must run after humanIsBlack is set, since that flag decides which side
			// receives the human's name, avatar and dan.
			LoadXml();
			GamePropose();
		}
		else if (opts[0] == "AGREE")
		{
			GameInfo();
		}
		// 駒を移動するとき
		else if (msg[0] == '+' || msg[0] == '-')
		{
			// msg = "+0008HI,T3"
			// opt = "+0008HI"
			var opt = msg.Split(',')[0];

			// csa = "+7776FU|"
			csa += opt + "|";
			// This branch only records the human's move; it queues no engine reply itself.
			new GameObject("delay").AddComponent<DelayMove>().Move(0.25f);
		}
		else if (msg.StartsWith("TORYO"))
		{
			// true marks the human as the side that resigned.
			Toryo(true);
		}
	}

	public static void Search()
	{
		Engine engine = new Engine();

		// Stays "NULL" when the engine does not move, and is then sent as prev_move. This happens
		// on the first call from GameInfo when the human plays first and csa is still empty.
		string ponaCsa = "NULL";
		// 取得したCSA文字列が空ではない || humanが後手
		if (csa != string.Empty || !humanIsBlack)
		{
			// 探索します。
			ponaCsa = engine.Search(csa);
			// An engine resignation ends the game through Toryo(false) with no state reply, and
			// csa and gamePly are left unchanged.
			if (ponaCsa == "TORYO")
			{
				Toryo(false);
				return;
			}
			csa += ponaCsa + "|";
		}

		// 合法手を取得します。
		var moves = engine.LegalMoves(csa);

		gamePly += 2;

		// 送る文字列
		XmlDocument reply = new XmlDocument();
		XmlElement root = reply.CreateElement("root");
		XmlElement status = reply.CreateElement("status");
		XmlElement ply = reply.CreateElement("ply");
		XmlElement id = reply.CreateElement("id");
		XmlElement moves_list = reply.CreateElement("moves_list");
		XmlElement prev_move = reply.CreateElement("prev_move");
		XmlElement time_left = reply.CreateElement("time_left");

		status.InnerText = "ok";
		ply.InnerText = gamePly + string.Empty;
		id.InnerText = "local";
		// Each legal move is followed by '|', so moves A and B give "A|B|".
		moves.ForEach(m => moves_list.InnerText += m + "|");
		prev_move.InnerText = ponaCsa;
		// Half of gamePly, rounded down, is subtracted from 600: gamePly 2 gives 599, and gamePly
		// 41 gives 580.
		time_left.InnerText = (600 - gamePly / 2) + string.Empty;

		root.AppendChild(status);
		root.AppendChild(ply);
		root.AppendChild(id);
		root.AppendChild(ply);
		root.AppendChild(id);
		root.AppendChild(moves_list);
		root.AppendChild(prev_move);
		root.AppendChild(time_left);
		reply.AppendChild(root);

		serverMessage.Enqueue(reply.OuterXml);
	}

	static void Toryo(bool me)
	{
		#region 投了した情報を次の画面で参照できるようにログに残す
		// me is true when the human resigned (called from Send) and false when the engine did
		// (called from Search).
		if (me)
		{
			PracticeShogiData.SetLose();

			if (Native.MyName() == "guest")
				Log.SetData(Log.Name.PracticeGuestLose, PracticeShogiData.GetPlayerLose());
			else
				Log.SetData(Log.Name.PracticePlayerLose, PracticeShogiData.GetPlayerLose());
		}
		// 相手が投了した場合
		else
		{
			// 勝った時の処理
			PracticeShogiData.SetWin();

			// guestだったら
			if (Native.MyName() == "guest")
			{
				// win is read after SetWin has been called. When it equals ponaLoss, the wording
				// without 達 is chosen.
				int win = PracticeShogiData.GetPlayerWin();
				int ponaLoss = PracticeShogiData.GetWin();
				string title = string.Empty;
				string text = string.Empty;

				// Only the listed win counts produce a message. Any other count falls to the inner
				// switch, which sets text only when ponaLoss is 1.
				switch (win)
				{
					case 3:
					case 10:
					case 20:
					case 30:
					case 40:
						title = "勝利！";
						if (win == ponaLoss)
							text = string.Format("{0}に{1}勝したあなたは、将棋ウォーズ{2}以上でしょう。[対局開始]から色々な方と対局してみましょう！", ponaData, win, PracticeShogiData.GetPlayerDanName());
						else
							text = string.Format("{0}達に{1}勝したあなたは、将棋ウォーズ{2}以上でしょう。[対局開始]から色々な方と対局してみましょう！", ponaData, win, PracticeShogiData.GetPlayerDanName());
						break;
					case 50:
					case 60:
					case 70:
					case 80:
					case 90:
						title = "勝利！";
						if (win == ponaLoss)
							text = string.Format("{0}に{1}勝したあなたは、将棋ウォーズ{2}以上です。[対局開始]から色々な方と対局してみてはいかがでしょうか。", ponaData, win, PracticeShogiData.GetPlayerDanName());
						else
							text = string.Format("{0}達に{1}勝したあなたは、将棋ウォーズ{2}以上です。[対局開始]から色々な方と対局してみてはいかがでしょうか。", ponaData, win, PracticeShogiData.GetPlayerDanName());
						break;
					case 100:
					case 200:
					case 300:
					case 400:
					case 500:
					case 600:
					case 700:
					case 800:
					case 900:
					case 1000:
						title = "勝利！";
						if (win == ponaLoss)
							text = string.Format("{0}に{1}勝とは…。見事じゃ。", ponaData, win);
						else
							text = string.Format("{0}達に{1}勝とは…。見事じゃ。", ponaData, win);
						break;
					default:
						switch (ponaLoss)
						{
							case 1:
								title = "おみごと！";
								text = string.Format("{0}に勝利したあなたは、将棋ウォーズ{1}以上でしょう！", ponaData, PracticeShogiData.GetPlayerDanName());
								break;
						}
						break;
				}
				// 1アカウント以下の場合は表示する
				if (text != string.Empty && PracticeShogiData.AccountNum() <= 1)
					Native.Alert(title, text);

				Log.SetData(Log.Name.PracticeGuestWin, PracticeShogiData.GetPlayerWin());
			}
			else
			{
				Log.SetData(Log.Name.PracticePlayerWin, PracticeShogiData.GetPlayerWin());
			}
		}

		// プレイヤーのレート
		Log.SetData(Native.MyName() == "guest" ? Log.Name.PracticeGuestRating : Log.Name.PracticePlayerRating, (int)PracticeShogiData.GetPlayerRating());
		// ポカのレート
		switch (PracticeSetting.GetLevel())
		{
			case EvaluatorLevel.Easy: Log.SetData(Log.Name.PracticeEasyRating, (int)PracticeShogiData.GetRating()); break;
			case EvaluatorLevel.Normal: Log.SetData(Log.Name.PracticeNormalRating, (int)PracticeShogiData.GetRating()); break;
			case EvaluatorLevel.Hard: Log.SetData(Log.Name.PracticeHardRating, (int)PracticeShogiData.GetRating()); break;
		}
		#endregion

		// サーバから投了通知
		serverMessage.Enqueue("TORYO");
		// The resignation notice is followed by the match XML built by LoadXml.
		serverMessage.Enqueue(xml.OuterXml);
	}

	static void GamePropose()
	{
		// 対局の申し込み
		serverMessage.Enqueue(xml.OuterXml);
	}

	/// <summary>
	/// 対局情報を送る
	/// </summary>
	static void GameInfo()
	{
		// The start notice and the match XML go out together as one message. Search then queues
		// the first board state, so GAME_START always comes before it in the queue.
		string sendClient = "GAME_START local ";
		sendClient += xml.OuterXml;
		serverMessage.Enqueue(sendClient);

		Search();
	}

	static void LoadXml()
	{
		// Each ASKGAME replaces the previous match document.
		xml = new XmlDocument();

		// テキスト読み込み
		string allText = @"<root>
				<start_time>1340245938</start_time>
				<name>local</name>
				<win_bonus>910</win_bonus>
				<sente>
					<is_bot>false</is_bot>
					<dan>@BokuSenteDan</dan>
					<win_streak>0</win_streak>
					<name>@BokuSenteBokuSente</name>
					<base>310</base>
					<win>0</win>
					<loss>0</loss>
					<avatar>@BokuSenteAvater</avatar>
					<max_win_streak>0</max_win_streak>
					<num_god>0</num_god>
					<last_played_player>None</last_played_player>
					<rating>1000</rating>
					<points>0</points>
				</sente>
				<gote>
					<is_bot>false</is_bot>
					<dan>@BokuGoteDan</dan>
					<win_streak>0</win_streak>
					<name>@BokuGoteBokuGote</name>
					<base>310</base>
					<win>0</win>
					<loss>0</loss>
					<avatar>@BokuGoteAvater</avatar>
					<max_win_streak>0</max_win_streak>
					<num_god>0</num_god>
					<last_played_player>None</last_played_player>
					<rating>1000</rating>
					<points>0</points>
				</gote>
			</root>";

		string ponaName = PracticeSetting.GetLevelPonaName();
		string ponaAvater = "0014";
		string ponaDan = PracticeSetting.GetLevelDan() + string.Empty;
		string guestDan = Login.dan + string.Empty;

		// テキス置換
		allText = allText.Replace("@BokuSenteBokuSente", humanIsBlack ? Native.MyName() : ponaName);
		allText = allText.Replace("@BokuGoteBokuGote", humanIsBlack ? ponaName : Native.MyName());
		allText = allText.Replace("@BokuSenteAvater", humanIsBlack ? Login.avaterName : ponaAvater);
		allText = allText.Replace("@BokuGoteAvater", humanIsBlack ? ponaAvater : Login.avaterName);
		allText = allText.Replace("@BokuSenteDan", humanIsBlack ? guestDan : ponaDan);
		allText = allText.Replace("@BokuGoteDan", humanIsBlack ? ponaDan : guestDan);
		xml.LoadXml(allText);

		// ponaDan is parsed back to a number so Utility.StringFromDan can supply the dan text
		// placed in parentheses after the opponent's name.
		ponaData = string.Format("{0}({1})", ponaName, Utility.StringFromDan(Int32.Parse(ponaDan)));
	}
}
