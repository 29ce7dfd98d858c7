using UnityEngine;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void LobbyLinesReachTheirLabelsAndDialogs()
    {
        using (var game = new Game())
        {
            game.Until(() => NewsData.loginNum > 0);
            Assert.StartsWith("現在の入場者数:", GameObject.Find("LoginNumLabel").GetComponent<UILabel>().text);
            Assert.NotNull(GameObject.Find("ConventionRankingButton"));
            game.Until(() => GameObject.Find("TotalGameNumLabel").GetComponent<UILabel>().text.StartsWith("games "));

            Admin.Send("FRIENDS amy,ben");
            game.Until(() => FriendManager.loginFriendNum == 2);
            Assert.Contains("(友達2人)", GameObject.Find("LoginNumLabel").GetComponent<UILabel>().text);
            Admin.Send("ALERT http://127.0.0.1/news 見る");
            game.Until(() => game.Saw("[dialog] http://127.0.0.1/news: 見る"));
        }
    }

    [Fact]
    public void ServerRefusalsBringBackTheOpeningWithTheirDialogOnce()
    {
        using (var game = new Game())
        {
            game.Until(() => NewsData.loginNum > 0);
            foreach (var (line, dialog) in new[] { ("TOOMANY", "対局制限"), ("MAINTENANCE", "メンテナンス中"), ("GOSTORE", "新しいバージョン") })
            {
                game.Lines.Clear();
                Admin.Send(line);
                game.Until(() => game.Saw(dialog));
                Assert.Contains("[scene] Opening", game.Lines);
                game.Run(1);
                Assert.Single(game.Lines, l => l.Contains(dialog));
            }
        }
    }
}
