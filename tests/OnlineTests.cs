using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    /// <summary>Logs in through the web view and starts an online game from the lobby.</summary>
    static Game StartOnline(string name, string mode = null)
    {
        var game = new Game();
        game.Until(() => game.Saw("LoginNumLabel") || NewsData.loginNum > 0);
        game.Do("press Native OnDuel");
        game.Do("web /login_success name=" + name + " token=t0k message=ok");
        game.Do("answer 1");
        game.Do("press Native OnDuel");
        game.Until(() => Application.loadedLevelName == "Setting");
        if (mode != null) game.Do("press Setting " + mode);
        game.Do("press Setting LoadShogiMode");
        game.Until(() => GlobalManager.GameSt == GlobalManager.State.STM && GameObject.Find("StartCutIn") == null, 30);
        return game;
    }

    [Fact]
    public void OnlineGameFromLobbyToResultAndBack()
    {
        using (var game = StartOnline("olga"))
        {
            Assert.True(game.Saw("[sound] shine"));
            Assert.Matches(@"^(10:00|9:[0-5]\d)$", GameObject.Find("Clock0").GetComponent<SpriteText>().Text);
            int ply = GlobalManager.GetPly().Value;
            GlobalManager.SendMove(GlobalManager.GetMoves().First());
            game.Until(() => GlobalManager.GetPly() == ply + 2 && GlobalManager.GameSt == GlobalManager.State.STM);
            game.Do("key escape");
            game.Do("answer 1");
            game.Until(() => game.Saw("もう一度闘いますか"));
            game.Do("answer 0");
            game.Until(() => game.Saw("敗北"));
            Assert.Equal("Opening", Application.loadedLevelName);
        }
    }
}
