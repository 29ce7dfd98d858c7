/*
 * Drives the lobby web view against local test servers. Page URLs are built from the API server,
 * the device id and lowercase hex SHA-1 digests of values joined with the shared secret. They
 * switch from the device login page to named pages after a login_success message. Page messages
 * are sent as paths with form-style parameters, where + stands for a space. Further tests check
 * that user data goes only to the API server and that the tablet bonus is granted once across a
 * restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>The lobby's web view: the pages the buttons open, the pages' messages, the tablet bonus.</summary>
public class WebViewTests
{
    /// <summary>
    /// Version query appended to most page URLs.
    /// </summary>
    const string V = "?v=android_2.5.4";

    static string Sha1(string s) { return Convert.ToHexStringLower(SHA1.HashData(Encoding.ASCII.GetBytes(s))); }

    /// <summary>What the match server's FRIENDS line tells another logged-in user: named users only, guests left out.</summary>
    static string FriendsSeenBy(string name)
    {
        // Connects on loopback to the match port and sends a NEWSEX line for the given name. It
        // returns the first reply line starting with FRIENDS, skipping everything before it.
        using (var tcp = new TcpClient("127.0.0.1", Game.MatchPort))
        using (var reader = new StreamReader(tcp.GetStream()))
        using (var writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true })
        {
            writer.WriteLine("NEWSEX r " + name + " tok -");
            string line;
            while (!(line = reader.ReadLine()).StartsWith("FRIENDS")) { }
            return line;
        }
    }

    [Fact]
    public void LoginPagesCookieAndLobbyButtonUrls()
    {
        using (var game = new Game())
        {
            game.Until(() => NewsData.loginNum > 0);
            string api = Global.apiServer, secret = Global.sharedSecret, udid = Native.MyUdid();
            // Before login, each of these buttons opens this device login page: /loginm/, the
            // device id, then SHA-1 of the device id followed by the secret.
            string login = api + "/loginm/" + udid + "/" + Sha1(udid + secret) + V;
            foreach (var button in new[] { "OnMyPage", "OnMoney", "OnDuel" })
            {
                game.Do("press Native " + button);
                Assert.Equal(login, WebMediator.Url);
            }
            Assert.False(Global.GetGameStartedStatus());
            Assert.False(GameObject.Find("DuelButton").GetComponent<BoxCollider>().enabled);

            // The name is stored as given, Alice7, while the match server and every later URL use
            // alice7.
            game.Do("web /login_success name=Alice7 token=tk message=Welcome+back");
            Assert.Equal("Alice7", PlayerPrefs.GetString("Login.name"));
            Assert.True(game.Saw("[dialog] : Welcome back  [OK]"));
            Assert.False(WebMediator.IsVisible());
            Assert.True(GameObject.Find("DuelButton").GetComponent<BoxCollider>().enabled);
            // Logged in again on the match server as alice7 (and not put back to the guest of the first NEWS).
            game.Run(1);
            Assert.Contains("alice7", FriendsSeenBy("bob7"));

            // Named pages sign with SHA-1 of token plus secret. The setup page instead signs name,
            // token and secret together and appends the device path.
            string digest = Sha1("tk" + secret), device = "/" + udid + "/" + Sha1(udid + secret) + V;
            foreach (var (button, url) in new[] {
                ("OnMyPage", api + "/users/alice7/" + digest + V),
                ("OnMoney", api + "/android_store/alice7/" + digest + V),
                ("OnSet", api + "/setup/alice7/" + Sha1("alice7tk" + secret) + device),
                ("OnKansen", Global.kansenUrl + "/games/" + V),
                ("OnSearch", api + "/users/_search"),
                ("ViewRanking", Competition.rankingUrl) })
            {
                game.Do("press Native " + button);
                Assert.Equal(url, WebMediator.Url);
            }
            Assert.StartsWith(api + "/events/spring", Competition.rankingUrl);

            // Each of these paths ends the login. The test logs in again, opens a page and sends
            // the path, then expects the logged-out state and that path's message in a dialog.
            foreach (var path in new[] { "/logout", "/goodbye_success", "/need_login" })
            {
                game.Do("web /login_success name=alice7 token=tk message=hi");
                game.Do("press Native OnSearch");
                game.Do("web " + path + " message=reset" + path);
                Assert.False(Global.IsLogin());
                Assert.True(game.Saw("[dialog] : reset" + path));
            }
            // After logging out, the view stays open on the device login page, and setup falls
            // back to /setup and the device path with no name.
            Assert.Equal(login, WebMediator.Url);
            Assert.True(WebMediator.IsVisible());
            game.Do("press Native OnSet");
            Assert.Equal(api + "/setup" + device, WebMediator.Url);
        }
    }

    [Fact]
    public void PageMessagesShowTheirTextAndDriveTheView()
    {
        using (var game = new Game())
        {
            game.Until(() => NewsData.loginNum > 0);
            // A toast sent before the view has been opened is held back and shows once OnKansen
            // opens the view.
            game.Do("web /toast message=early");
            Assert.False(game.Saw("[toast] early"));
            game.Do("press Native OnKansen");
            Assert.True(game.Saw("[toast] early"));
            foreach (var (message, shown) in new[] {
                ("/login_fail message=bad+password", "[dialog] : bad password  [OK]"),
                ("/signup_fail message=taken", "[dialog] : taken  [OK]"),
                ("/change_password_success message=changed", "[dialog] : changed  [OK]"),
                ("/change_password_fail message=unchanged", "[dialog] : unchanged  [OK]"),
                ("/toast message=hello", "[toast] hello"),
                ("/alert title=T message=text cancel_button=No other_button=Yes", "[dialog] T: text  [No|Yes]"),
                ("/error title=E message=oops", "[dialog] E: oops  [OK]") })
            {
                game.Do("web " + message);
                Assert.True(game.Saw(shown), message);
            }
            // Exactly two of the messages above also log a "[web] back to" line.
            Assert.Equal(2, game.Lines.Count(l => l.StartsWith("[web] back to")));

            game.Do("web /news_message message=breaking+news");
            Assert.Equal("breaking news", NewsData.GetNextNews());
            var web = GameObject.Find("WebView").GetComponent<WebViewInterface>();
            game.Do("web /visibleReturnButton");
            Assert.True(web.returnButton.active);
            game.Do("web /invisibleReturnButton");
            Assert.False(web.returnButton.active);
            // Purchase requests reach billing, which reports wp1000 as not paid here.
            game.Do("web /purchase product_id=wp1000");
            Assert.True(game.Saw("[billing] wp1000: not paid"));
            // Closing hides the view and its escape button and makes the money button clickable
            // again.
            game.Do("web /close");
            Assert.False(WebMediator.IsVisible());
            Assert.False(web.escapeButton.active);
            Assert.True(GameObject.Find("MoneyButton").GetComponent<BoxCollider>().enabled);
        }
    }

    [Fact]
    public void UserDataIsPostedOnlyToTheOwnServers()
    {
        // A listener on a free loopback port serves as a host other than the API server. The test
        // passes only if nothing connects to it.
        var other = new TcpListener(IPAddress.Loopback, 0);
        other.Start();
        try
        {
            using (var game = new Game())
            {
                string foreign = "http://127.0.0.1:" + ((IPEndPoint)other.LocalEndpoint).Port;
                game.Do("press Native OnSearch");
                // The url forms refused here are a foreign URL, the API server address written as
                // userinfo before a foreign host, a bare relative path and an empty string. The
                // next request omits url entirely.
                foreach (var url in new[] { foreign + "/steal", Global.apiServer + "@" + foreign.Substring(7) + "/steal", "/steal", "" })
                {
                    game.Do("web /get_userdata message=stolen url=" + Uri.EscapeDataString(url));
                }
                game.Do("web /get_userdata message=stolen");
                game.Do("web /get_userdata message=hello url=" + Uri.EscapeDataString(Global.apiServer + "/userdata"));
                game.Until(() => Servers.WebServer.Requests.Any(r => r.StartsWith("POST /userdata ") && r.Contains("message=hello")));
                // The accepted post carries an empty name, because no one is logged in, along with
                // the device id and the message.
                Assert.Contains(Servers.WebServer.Requests, r => r.StartsWith("POST /userdata name=&udid=" + Native.MyUdid() + "&message=hello"));
                // The extra half second gives any late connection to the listener time to show as
                // pending.
                game.Run(0.5f);
                Assert.False(other.Pending());
                Assert.DoesNotContain(Servers.WebServer.Requests, r => r.Contains("stolen"));
            }
        }
        finally
        {
            other.Stop();
        }
    }

    /// <summary>Native asks the device's product name once a run.</summary>
    static void SetProduct(string name)
    {
        WebMediator.ProductName = name;
        // Nulling the two cached static fields makes Native read the newly set product name.
        foreach (var f in new[] { "_isArrowsTab", "_isArrowsTab13" })
            typeof(Native).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void TabletLoginGrantsItsBonusOnceEvenAfterARestart()
    {
        try
        {
            foreach (var (product, path, shown) in new[] {
                ("DOCOMOF05E", "POST /users/add_android_item/tab ", "[toast] ARROWSTabをお買い上げ"),
                ("DOCOMOF02F", "POST /users/add_special_gift/tab ", "[dialog] : ありがとうございます。arrows13") })
            {
                SetProduct(product);
                using (var game = new Game())
                {
                    // Counts bonus posts on this product's path relative to what earlier tests
                    // left on the web server.
                    Func<int> posts = () => Servers.WebServer.Requests.Count(r => r.StartsWith(path));
                    int before = posts();
                    game.Do("press Native OnMyPage");
                    game.Do("web /login_success name=tab token=t message=hi");
                    game.Until(() => game.Saw(shown));
                    // The first pass logs in again within the same run. The second quits the host,
                    // resets the runtime, the web mediator and the preferences from storage, then
                    // starts again before logging in.
                    for (int run = 0; run < 2; run++)
                    {
                        if (run == 1)
                        {
                            game.Host.Quit();
                            Runtime.Reset();
                            WebMediator.Reset();
                            PlayerPrefs.Reload();
                            game.Host.Start();
                        }
                        game.Do("press Native OnMyPage");
                        game.Do("web /login_success name=tab token=t message=again");
                        game.Run(1);
                    }
                    // Both repeat logins went through, yet only the first login posted the bonus
                    // and showed its message.
                    Assert.Equal(2, game.Lines.Count(l => l.Contains("again")));
                    Assert.Equal(1, posts() - before);
                    Assert.Single(game.Lines, l => l.StartsWith(shown));
                }
            }
        }
        finally
        {
            // Runs even when an assert fails, so later tests start without either tablet product
            // name or its cached checks.
            SetProduct("STANDIN01");
        }
    }
}
