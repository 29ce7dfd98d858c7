/*
 * Drives the lobby through lines pushed from the test server and checks what reaches labels,
 * dialogs and scenes. Each test starts a Game, waits for the first login count, then sends lines
 * through Admin.Send or a local listener. The reconnect test points the client at its own
 * TcpListener through the GoldenPort preference and restores the match server port when it is
 * done.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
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

            // Two comma-separated names should give a friend count of 2 and the "(友達2人)" text in
            // the login label.
            Admin.Send("FRIENDS amy,ben");
            game.Until(() => FriendManager.loginFriendNum == 2);
            Assert.Contains("(友達2人)", GameObject.Find("LoginNumLabel").GetComponent<UILabel>().text);
            // The ALERT line carries a URL and a caption, which should come out together as one
            // dialog line.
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
                // Clearing the log lines means Saw and Assert.Single see only what this refusal
                // produced.
                game.Lines.Clear();
                Admin.Send(line);
                game.Until(() => game.Saw(dialog));
                Assert.Contains("[scene] Opening", game.Lines);
                // Running on for a while checks that the refusal shows its dialog once and does
                // not raise it again.
                game.Run(1);
                Assert.Single(game.Lines, l => l.Contains(dialog));
            }
        }
    }

    [Fact]
    public void AReconnectLeavesThePartialLineOfTheOldConnectionBehind()
    {
        using (var game = new Game())
        {
            // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                PlayerPrefs.SetInt("GoldenPort", ((IPEndPoint)server.LocalEndpoint).Port);
                MyTcpip.SwitchConnection();
                using (var first = server.AcceptTcpClient())
                {
                    // Consumes the first line the client sends on connecting before answering.
                    new StreamReader(first.GetStream()).ReadLine();
                    // Writes a line with no newline and then closes, leaving a partial line on the
                    // old connection.
                    first.GetStream().Write(System.Text.Encoding.UTF8.GetBytes("FRIENDS cut"));
                }
                System.Threading.Thread.Sleep(300);
                // A second accept follows this send, so sending after the drop is expected to open
                // a new connection.
                MyTcpip.Send("PING");
                using (var second = server.AcceptTcpClient())
                {
                    var writer = new StreamWriter(second.GetStream()) { AutoFlush = true };
                    // Zeroing the count means a value of 1 can only come from the new connection's
                    // line; the partial "FRIENDS cut" joined to it would not give exactly one
                    // friend.
                    FriendManager.loginFriendNum = 0;
                    writer.Write("FRIENDS amy\n");
                    game.Until(() => FriendManager.loginFriendNum == 1);
                    writer.Write("FRIENDS amy,ben,cy,dan\n");
                    game.Until(() => FriendManager.loginFriendNum == 4, 5);
                }
            }
            finally
            {
                // Runs even when a wait fails, so later tests go back to the match server.
                server.Stop();
                PlayerPrefs.SetInt("GoldenPort", Game.MatchPort);
                MyTcpip.SwitchConnection();
            }
        }
    }
}
