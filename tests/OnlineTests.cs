/*
 * Plays online games end to end through the lobby login and the Setting scene, against the test
 * match server. StartOnline logs in through the web view and waits until it is our move. Each test
 * then taps squares, pushes server lines with Admin.Send or calls game singletons directly, and
 * waits on ply, game state, Kishin points and logged dialog and sound lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    [Fact]
    public void OnlineGameFromLobbyToResultAndBack()
    {
        using (var game = StartOnline("olga"))
        {
            Assert.True(game.Saw("[sound] shine"));
            Assert.Matches(@"^\d{1,2}:\d\d$", GameObject.Find("Clock0").GetComponent<SpriteText>().Text);
            // Reads the private static stopwatch array of ChessClock by reflection; the asserts
            // below take index 0 as our clock and index 1 as the opponent's.
            var clocks = (System.Diagnostics.Stopwatch[])typeof(ChessClock).GetField("time", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            foreach (string move in new[] { "+7776FU", "+2726FU" })
            {
                int ply = GlobalManager.GetPly().Value;
                Assert.Contains(move, GlobalManager.GetMoves());
                // The two-digit squares come from the move text: "+7776FU" gives 77 as the source
                // and 76 as the target.
                game.Do(Game.Tap(int.Parse(move.Substring(1, 2))));
                game.Do(Game.Tap(int.Parse(move.Substring(3, 2))));
                // Each of our moves stops our clock and starts the opponent's while it thinks.
                Assert.Equal(GlobalManager.State.WAIT, GlobalManager.GameSt);
                Assert.False(clocks[0].IsRunning);
                Assert.True(clocks[1].IsRunning);
                // Two plies on: our move and the opponent's reply, after which it is our turn
                // again.
                game.Until(() => GlobalManager.GetPly() == ply + 2 && GlobalManager.GameSt == GlobalManager.State.STM);
                game.Run(0.1f);
                Assert.True(clocks[0].IsRunning);
            }
            // Escape held down closes the menu and no more: the resign dialog waits for a new press.
            game.Do("tap 0.9 0.9");
            game.Run(0.3f);
            game.Do("key escape");
            Assert.Null(GameObject.Find("SelectMenu(Clone)"));
            Assert.False(game.Saw("投了しますか"));
            // A fresh press now asks to resign; answer 1 resigns, answer 0 turns down the rematch,
            // and the defeat screen leads back to Opening.
            game.Do("key escape");
            game.Do("answer 1");
            game.Until(() => game.Saw("もう一度闘いますか"));
            game.Do("answer 0");
            game.Until(() => game.Saw("敗北"));
            Assert.Equal("Opening", Application.loadedLevelName);
        }
    }

    /// <summary>Logs in through the web view and starts an online game from the lobby.</summary>
    static Game StartOnline(string name, string mode = null)
    {
        var game = new Game();
        game.Until(() => NewsData.loginNum > 0);
        // The first OnDuel press brings up the login web view, the web line returns its success
        // callback, and the dialog is answered before OnDuel is pressed again to reach Setting.
        game.Do("press Native OnDuel");
        game.Do("web /login_success name=" + name + " token=t0k message=ok");
        game.Do("answer 1");
        game.Do("press Native OnDuel");
        game.Until(() => Application.loadedLevelName == "Setting");
        // The mode names a Setting button, such as SetBullet, pressed before the game is loaded.
        if (mode != null) game.Do("press Setting " + mode);
        game.Do("press Setting LoadShogiMode");
        // Waits up to 30 until it is our move and the start cut-in has gone.
        game.Until(() => GlobalManager.GameSt == GlobalManager.State.STM && GameObject.Find("StartCutIn") == null, 30);
        return game;
    }

    [Fact]
    public void DroppedConnectionReconnectsAndTheGameGoesOn()
    {
        using (var game = StartOnline("dora"))
        {
            // A friend count arriving where no label shows it is kept all the same.
            Admin.Send("FRIENDS a,b,c,d,e");
            game.Until(() => FriendManager.loginFriendNum == 5);
            // A short run after the count checks that nothing threw while handling it.
            game.Run(0.2f);
            Assert.False(game.Saw("[exception]"));
            int ply = GlobalManager.GetPly().Value;
            // DROP makes the server cut the connection; the move sent afterwards must travel on a
            // new one for the ply to advance by two.
            Admin.Send("DROP");
            game.Run(0.5f);
            GlobalManager.SendMove(GlobalManager.GetMoves().First());
            game.Until(() => GlobalManager.GetPly() >= ply + 2 && GlobalManager.GameSt == GlobalManager.State.STM);
        }
    }

    [Fact]
    public void BulletTimeoutLosesWithItsVoice()
    {
        using (var game = StartOnline("tina", "SetBullet"))
        {
            // Bullet mode gives a time limit of 180.
            Assert.Equal(180, Setting.GetGameLimitTime());
            // The loss is reported straight to GlobalManager instead of waiting for the clock.
            GlobalManager.Finish("TIMEOUT LOSE");
            game.Until(() => game.Saw("もう一度闘いますか"));
            Assert.True(game.Saw("[sound] TIMEUP_LOSE"));
        }
    }

    [Fact]
    public void KishinPlaysFiveMovesForOnePoint()
    {
        using (var game = StartOnline("kiki"))
        {
            // An online game starts with 3 Kishin points, shown by the kishin_count_3 object in
            // the menu.
            Assert.Equal(3, Kishin.GodPoint());
            int ply = GlobalManager.GetPly().Value;
            game.Do("tap 0.9 0.9");
            game.Run(0.3f);
            Assert.NotNull(GameObject.Find("kishin_count_3"));
            game.Do("tap 0.37 0.65");
            Assert.True(game.Saw("棋神降臨を使用しますか"));
            game.Do("answer 1");
            Assert.True(Kishin.IsRunning());
            game.Until(() => !Kishin.IsRunning() && GlobalManager.GameSt == GlobalManager.State.STM, 40);
            // Ten plies: five of our moves made by Kishin and five replies, for one point.
            Assert.Equal(ply + 10, GlobalManager.GetPly());
            Assert.Equal(2, Kishin.GodPoint());
            Assert.True(game.Saw("[sound] game_kishin"));
        }
    }

    [Fact]
    public void RefusedKishinCostsNoPoint()
    {
        using (var game = StartOnline("kara"))
        {
            // Run takes its point at once, so a refusal has to give it back, as the counts 2 then
            // 3 show.
            Kishin.Run();
            Assert.Equal(2, Kishin.GodPoint());
            Admin.Send("GOD BUSY");
            game.Until(() => game.Saw("棋神多忙"));
            Assert.False(Kishin.IsRunning());
            Assert.Equal(3, Kishin.GodPoint());
            Assert.Equal("BUSY", Kishin.reason);
        }
    }

    [Fact]
    public void AutoBattleGoesOnAfterARefusalWhilePointsLast()
    {
        using (var game = StartOnline("abby"))
        {
            // A refusal comes first; auto battle must still play on to the end and use up every
            // point.
            Admin.Send("GOD BUSY");
            game.Until(() => Kishin.reason == "BUSY");
            game.Do("press AutoBattle SwitchMode");
            game.Until(() => GlobalManager.GameSt == GlobalManager.State.END, 90);
            Assert.Equal(0, Kishin.GodPoint());
        }
    }
}
