/*
 * Builds a two-player game record from server XML. The constructor reads the starting stats of the
 * sente and gote players and works out which side the local player is on. SetGameResultInfo later
 * reads the final stats the same way, and it must run before any result getter or result string
 * method. Those methods compare final values against starting ones for the local player.
 * PlayerInfo reads fields whose names carry the current game mode as a prefix.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Globalization;

public class GameInfo
{				
	public GameInfo(string xmlStr, string playerName)
	{
		startPlayerInfo = new PlayerInfo[2];
		
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(xmlStr);
		
		gameId = doc["root"]["name"].InnerText;

        string elemantName = "player";
		try {
			// Each side's inner XML is wrapped in a player element because PlayerInfo reads from a
			// root named player. A parse failure is swallowed and leaves that slot null.
			startPlayerInfo[0] = new PlayerInfo("<" + elemantName + ">" + doc["root"]["sente"].InnerXml + "</" + elemantName + ">");
			startPlayerInfo[1] = new PlayerInfo("<" + elemantName + ">" + doc["root"]["gote"].InnerXml + "</" + elemantName + ">");
		}
		catch (Exception) {
		}
		// The stored name is lowercased before the comparison, so only a lowercase playerName can
		// match. Any mismatch puts the local player on side 1.
		playerTeban = (playerName == startPlayerInfo[0].name.ToLower()) ? 0 : 1;
		Login.avaterName = GetPlayerInfo().avatar;
		Login.dan = GetPlayerInfo().dan;
	}
	
	public string gameId { get; private set; }
	
	public int playerTeban { get; private set; }

	public PlayerInfo[] startPlayerInfo { get; private set; }
	
	public PlayerInfo[] endPlayerInfo { get; private set; }

	public PlayerInfo GetPlayerInfo()
	{
		return startPlayerInfo[playerTeban];
	}

	public PlayerInfo GetPlayerResultInfo()
	{
		return endPlayerInfo[playerTeban];
	}
	
	public string GetResultRankupString()
	{
		string str = string.Empty;
		
		int dan = GetPlayerResultInfo().dan;
		// Text appears only when the final dan exceeds the starting one. The sign of the final
		// value picks the suffix: for example, -2 to -1 takes the negative-rank suffix, while -1
		// to 0 takes the non-negative one.
		if (dan > GetPlayerInfo().dan) {
			str = (dan >= 0) ? (Utility.StringFromDan(dan) + "に昇段!") : (Utility.StringFromDan(dan) + "に昇級!");
		}
		
		return str;
	}
	
	public string GetResultStreakString()
	{
		string str = string.Empty;
		
		int streak = GetPlayerResultInfo().streak;
		// A streak of 0 or 1 gives an empty string; a streak of 3 gives "3" followed by the
		// suffix.
		if (streak >= 2) {
			str = streak.ToString() + "連勝!";	
		}
		
		return str;
	}
	
	public string GetResultPrizeString()
	{
		string str = string.Empty;
		
		// The prize is the gain over the starting points, formatted with the current culture's
		// group separators. For example, 1000 to 2500 gives 1,500 under an English culture. No
		// gain, or a loss, gives the fixed no-prize text.
		int prize = GetPlayerResultInfo().prize - GetPlayerInfo().prize;
		if (prize > 0) {
			str = string.Format("{0:N0}両獲得!", prize);
		}
		else {
			str = "獲得賞金なし";
		}
		
		return str;
	}
	
	public string GetResultTitleString()
	{
		string str = string.Empty;
		
		int streak = GetPlayerResultInfo().streak;
		// The sign of the final streak picks the title: positive is a win, zero a draw and
		// negative a loss.
		if (streak > 0) {
			str = "勝利!!";
		}
		else if (streak == 0) {
			str = "引き分けです。";
		}
		else {
			str = "敗北・・・";
		}
		
		return str;
	}

	/// <summary>
	/// Id 0 is the local player and any other id is the opponent, whichever of sente or gote each
	/// one is.
	/// </summary>
	public PlayerInfo GetPlayerInfo(int id)
	{
		//大将棋用
		return (id == 0) ? GetPlayerInfo() : GetEnemyInfo();
	}

	public PlayerInfo GetEnemyInfo()
	{
		return startPlayerInfo[1 - playerTeban];
	}
	
	public PlayerInfo GetEnemyResultInfo()
	{
		return endPlayerInfo[1 - playerTeban];
	}

	public void SetGameResultInfo(string xmlStr)
	{
		endPlayerInfo = new PlayerInfo[2];
		
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(xmlStr);
		
		string elemantName = "player";
		try {
			endPlayerInfo[0] = new PlayerInfo("<" + elemantName + ">" + doc["root"]["sente"].InnerXml + "</" + elemantName + ">");
			endPlayerInfo[1] = new PlayerInfo("<" + elemantName + ">" + doc["root"]["gote"].InnerXml + "</" + elemantName + ">");
		}
		catch (Exception) {
		}
	}

	public string GetPlayerAvaterDirection(int i)
	{	
		string dir = "l";
		if (i == 0) {
			dir = "r";
		}
		
		return dir;
	}

	public class PlayerInfo
	{
		public PlayerInfo(string xmlStr)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xmlStr);
			avatar = doc["player"]["avatar"].InnerText;
			name = doc["player"]["name"].InnerText;
			prize = int.Parse(doc["player"]["points"].InnerText);
			
			string gameMode = Setting.GetGameModeName();
			// Because these element names are prefixed with the game mode, the same XML yields
			// different streak, dan, win and loss values per mode.
			streak = int.Parse(doc["player"][ gameMode + "win_streak"].InnerText);
			try{
				// Dan may arrive as a decimal string. The fallback parses it invariantly and
				// truncates toward zero, so 2.0 gives 2 and -1.5 gives -1.
				dan = int.Parse(doc["player"][ gameMode + "dan"].InnerText);
			}catch{
				dan = (int)(float.Parse(doc["player"][ gameMode + "dan"].InnerText, CultureInfo.InvariantCulture));
			}
			win = int.Parse(doc["player"][ gameMode + "win"].InnerText);
			loss = int.Parse(doc["player"][ gameMode + "loss"].InnerText);
			
			try {
				// Both favourite fields are optional. Without favsenpou they stay null, and a
				// missing or non-integer favsenpou_dan resets both to null.
				favSenpou = doc["player"]["favsenpou"] != null ? doc["player"]["favsenpou"].InnerText : null;
				favSenpouDan = doc["player"]["favsenpou"] != null ? int.Parse(doc["player"]["favsenpou_dan"].InnerText) : (int?) null;
			} catch (Exception) {
				favSenpou = null;
				favSenpouDan = null;
			}
			
		}
		public string avatar { get; private set; }
		
		public string name { get; private set; }
				
		public int streak { get; private set; }
				
		public int dan { get; private set; }

		public int prize { get; private set; }

		public int win { get; private set; }

		public int loss { get; private set; }

		public string favSenpou { get; private set; }

		public int? favSenpouDan { get; private set; }
	}
}
