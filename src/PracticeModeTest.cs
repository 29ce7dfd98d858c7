/*
 * Debug buttons that record a practice win or loss. After a win, a guest player may see an alert
 * chosen from the player win count and the total win count.
 */
using UnityEngine;

public class PracticeModeTest : MonoBehaviour {

	void OnGUI() {
		if (GUI.Button (new Rect (50, 0, 100, 30), "Player Win")) {
			PracticeShogiData.SetWin ();
			
			if(Native.MyName() == "guest") {
				int playerWinCount = PracticeShogiData.GetPlayerWin ();
				int winCount = PracticeShogiData.GetWin ();
				
				string pona = "ponaQ";
				string title = "";
				string text = "";
				
				// Milestone counts pick a title by tier: 3 and 10 to 40 by tens, then 50 to 90,
				// then hundreds up to 1000. Each tier words its text differently when
				// playerWinCount equals winCount.
				switch(playerWinCount) {
				case 3:case 10:case 20:case 30:case 40:
					title = "Yattaze!";		
					
					if(playerWinCount == winCount)
						text = string.Format ("{0}?????{1} SHOGI WARS consecutive victory unprecedented. Your mastery to keep up with my head :)\nYou ?????? {2}.", pona, playerWinCount, PracticeShogiData.GetPlayerDanName ());
					else
						text = string.Format ("{0}?????{1} SHOGI WARS consecutive victories. Next wall is broken :)\nYou ?????? {2}.", pona, playerWinCount, PracticeShogiData.GetPlayerDanName ());
					break;
				case 50:case 60:case 70:case 80:case 90:
					title = "SUGOI!";		
					
					if(playerWinCount == winCount)
						text = string.Format ("{0}?????{1} SHOGI WARS consecutive victory unprecedented. You are so strong :)\nYou ?????? {2}!", pona, playerWinCount, PracticeShogiData.GetPlayerDanName ());
					else
						text = string.Format ("{0}?????{1} SHOGI WARS consecutive victories. Next wall is broken :)\nYou are so strong. You ?????? {2}.", pona, playerWinCount, PracticeShogiData.GetPlayerDanName ());
					break;
				case 100:case 200:case 300:case 400:case 500:
				case 600:case 700:case 800:case 900:case 1000:
					title = "Sublime!";		
					
					if(playerWinCount == winCount)
						text = string.Format ("{0}?????{1} SHOGI WARS consecutive victory unprecedented. Are you watching this game from the stream of your god?", pona, playerWinCount);
					else
						text = string.Format ("{0}?????{1} SHOGI WARS consecutive victories. Are you watching this game from the stream of your god?", pona, playerWinCount);
					break;
				// Any other count produces text only when winCount is 1. Otherwise text stays
				// empty and no alert follows. For example, playerWinCount 7 with winCount 1 shows
				// First win.
				default:
					switch (winCount) {
					case 1:
						title = "First win!";
						text = string.Format ("{0}?????Congratulation of first SHOGI WARS victories as a beginining of your magnificent Shogi life!! {1}", pona, PracticeShogiData.GetPlayerDanName ());
						break;
					}
					break;
				}
				
				// The alert is shown only when a message was chosen and there is at most one
				// account.
				if(text != "" && PracticeShogiData.AccountNum () <= 1) {
					Native.Alert (title, text);
				}
			}
		}
		
		// Records a loss without showing any alert.
		if (GUI.Button (new Rect (150, 0, 100, 30), "Player Lose")) {
			PracticeShogiData.SetLose ();
		}
	}
}
