/*
 * Keeps one static TCP connection to the game server, writing newline-terminated text commands and
 * receiving lines asynchronously into a locked queue. Send connects lazily; after a reconnect it
 * sends RECONNECT in a game or News outside one, and it remembers the last non-routine command for
 * replay after LOGIN OK. DoRead runs on a socket callback thread and splits complete lines through
 * EnqueueLines, while TryGet, polled from scene Update loops, dispatches one line per call. Update
 * pings on a timer and counts silent rounds to reconnect or end the game. In practice mode Send
 * and TryGet go to MyDummyTcpip.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

public class MyTcpip : MonoBehaviour
{
    #region クライアント変更時カスタマイズ

    private const string version = "1.0";
    private static string ip = Native.GetGoldenHost();
    private static int port = Native.GetGoldenPort();

    #endregion

    public GameObject BLACK;
    public static string GameID { get; private set; }
    private static TcpClient client;
    private static NetworkStream stream;
    private static StreamWriter writer;
    /// <summary>
    /// Count of received bytes still at the front of buff; EnqueueLines moves an unfinished line
    /// there, so a line split across two reads is joined on the next one.
    /// </summary>
    private static int bytesRead = 0;
    /// <summary>
    /// TryGet resends this on LOGIN OK, because a Send made while disconnected only reconnects and
    /// never writes its own message.
    /// </summary>
    private static string lastSendMessage;
    /// <summary>
    /// Seconds since the last successful write; any outgoing message also postpones the next PING.
    /// </summary>
    private static float lastPingTime;
    /// <summary>
    /// Ping rounds without any received line; EnqueueLines and CloseConnect zero it.
    /// </summary>
    private static int pingPongCounter = 0;
    /// <summary>
    /// Counts the same silent rounds but survives CloseConnect, so it keeps growing across
    /// reconnects until a line arrives.
    /// </summary>
    private static int disconnectLossCounter = 0;
    private static byte[] buff = new byte[100000];
    /// <summary>
    /// True while no socket is usable; volatile because DoRead sets it on the callback thread while
    /// CloseConnect spins on it.
    /// </summary>
    private static volatile bool closeTCPIP = true;
    private static bool gameMode = false;
    /// <summary>
    /// Filled by DoRead's callback thread and drained by TryGet on the main thread, hence the lock
    /// around each enqueue and dequeue.
    /// </summary>
    private static Queue<string> messages = new Queue<string>();
    private static byte[] delimiter = System.Text.Encoding.UTF8.GetBytes("\n");
    private static string randomString = null;
    /// <summary>
    /// Index 0 is set when a reconnect fails and cleared by each successful read; index 1 follows
    /// PONG GAME replies, true from 25 up.
    /// </summary>
    public static bool[] CommnicationDisturbance = new bool[2];
    public static bool TooMany, NetworkError, GoStore, Maintenace, LoginInvalid;

    public static Queue<string> AlertQueue = new Queue<string>();

    private static Dictionary<string, int> du;

    void Start()
    {
        pingPongCounter = 0;
        disconnectLossCounter = 0;
    }
    void Update()
    {
        if (PracticeSetting.PracticeMode) return;
        lastPingTime += Time.deltaTime;
        // && binds before ||, so a round fires every 10 s during a game and every 100 s otherwise.
        if (lastPingTime >= 10.0f && gameMode || lastPingTime >= 100.0f)
        {
            pingPongCounter++;
            disconnectLossCounter++;
            lastPingTime = 0.0f;
            // CloseConnect zeroes pingPongCounter, and the PING below then finds the socket closed
            // and reconnects, so two silent rounds (20 s in a game) trigger a reconnect.
            if (pingPongCounter >= 2)
            {
                CloseConnect();
            }
            // In a silent game this warns at rounds 5, 10 and 15 (50, 100 and 150 s) and ends the
            // game as a disconnect loss at round 18, about 180 s.
            if (disconnectLossCounter % 5 == 0 && gameMode)
            {
                Native.NetworkError();
            }
            if (disconnectLossCounter >= 18)
            {
                if (gameMode)
                {
                    GlobalManager.Finish("DISCONNECT LOSE");
                }
                disconnectLossCounter = 0;
            }
            Send("PING");
        }
    }

    public static void Send(string msg)
    {
        if (PracticeSetting.PracticeMode)
        {
            CommnicationDisturbance[0] = CommnicationDisturbance[1] = false;
            MyDummyTcpip.Send(msg);
            return;
        }
        string[] arg = msg.Split(' ');
        // The listed commands are never remembered, so only other commands are replayed after
        // LOGIN OK.
        if (arg[0] != "PING" && arg[0] != "NEWS" && arg[0] != "AGREE" && arg[0] != "RECONNECT" && arg[0] != "NEWSEX" && arg[0] != "ASKGAME" && arg[0] != "CANCELASK" && arg[0] != "TORYO" && arg[0] != "TIMEOUT")
        {
            lastSendMessage = msg;
        }

        // While closed, msg is not written; after a successful connect, a game with a GameID
        // re-announces itself, a game without one returns to the opening, and otherwise News is
        // sent.
        if (closeTCPIP)
        {
            Connect();
            if (!closeTCPIP)
            {
                if (gameMode)
                {
                    if (GameID == null)
                    {
                        NetworkError = true;
                        GoOpening();
                    }
                    else
                    {
                        Send("RECONNECT " + Native.MyName() + " " + Native.MyToken() + " " + GameID + " " + version);
                    }
                }
                else
                {
                    News();
                }
            }
            else
            {
                CommnicationDisturbance[0] = true;
            }
            return;
        }
        try
        {
            writer.WriteLine(msg);
            writer.Flush();
            lastPingTime = 0.0f;
        }
        catch (Exception)
        {
            // Drops the broken connection, so the next Send will reconnect instead of writing.
            CloseConnect();
        }
    }

    // ゲーム初期化
    public static void Init()
    {
        // Clears only game state, not the connection or the flags Opening reports; the escape
        // dialog is hidden only when leaving game mode.
        GameID = null;
        if (gameMode)
        {
            Native.ShowEscapeDialog(false);
        }
        gameMode = false;
        CommnicationDisturbance[0] = CommnicationDisturbance[1] = false;
        lastSendMessage = null;
    }

    // 対局要求
    public static void AskGame()
    {
        // && binds before ||: it returns outside the PracticeShogi and Shogi scenes, and in any
        // scene when the player has no name.
        if (Application.loadedLevelName != "PracticeShogi" && Application.loadedLevelName != "Shogi" || string.IsNullOrEmpty(Native.MyName()))
        {
            return;
        }
        GlobalManager.Init();
        gameMode = true;
        Native.ShowEscapeDialog(true);
        string gameModeName = Setting.GetAskGameModeName();
        Send("ASKGAME " + Native.MyName() + " " + Native.MyToken() + " " + version + " t:" + gameModeName);
        // Cleared after the request; GAME_START sets it, while NOBODY, REJECT or a failed login in
        // game mode call AskGame again.
        GameID = null;
    }

    // packet 取得
    public static bool TryGet(out string msg)
    {
        // Returns true only for GAME_START and unrecognised lines, which the caller must act on;
        // handled lines end with msg null and false, except LOGIN INVALID outside Shogi and
        // TOOLATE, which keep msg.
        if (PracticeSetting.PracticeMode)
        {
            return MyDummyTcpip.TryGet(out msg);
        }
        else if (messages.Count > 0)
        {
            lock (messages)
            {
                msg = messages.Dequeue();
            }
            string[] arg = msg.Split(' ');
            // This player's LOGIN OK completes a reconnect, so the remembered command is sent now.
            if (msg == "LOGIN:" + Native.MyName() + " OK")
            {
                if (lastSendMessage != null)
                {
                    Send(lastSendMessage);
                }
            }
            else
            {
                if (gameMode && (msg == "LOGIN:incorrect" || msg == "REJECT"))
                {
                    AskGame();
                }
                else
                {
                    switch (arg[0])
                    {
                        case "PONG":
                            if (arg.Length == 3 && arg[1] == "GAME")
                            {
                                // Parsed with the invariant culture so '.' is the decimal point on
                                // any device; e.g. 'PONG GAME 30.5' sets the flag and 'PONG GAME
                                // 3' clears it.
                                if (double.Parse(arg[2], CultureInfo.InvariantCulture) >= 25.0)
                                {
                                    CommnicationDisturbance[1] = true;
                                }
                                else
                                {
                                    CommnicationDisturbance[1] = false;
                                }
                            }
                            break;

                        case "NEWS":
                            string text = string.Empty;
                            for (int i = 1; i < arg.Length; i++)
                            {
                                text = text + arg[i] + " ";
                            }
                            Native.News(text.Trim());
                            break;

                        case "PRODUCTS":
                            Native.Products(arg[1]);
                            break;

                        case "ALERT":
                            // Alerts are queued as pairs, first the title then the message;
                            // Opening dequeues two at a time.
                            AlertQueue.Enqueue(arg[1]);
                            AlertQueue.Enqueue(arg[2]);
                            break;

                        case "GAME_START":
                            GameID = arg[1];
                            return true;

                        case "ABORTED":
                            GameID = arg[1];
                            NetworkError = true;
                            GoOpening();
                            break;

                        case "TOOMANY":
                            TooMany = true;
                            GoOpening();
                            break;

                        default:
                            if (msg == "GOD BUSY" || msg == "GOD NOPOINT" || msg.Contains("<god>failed</god>"))
                            {
                                Native.GodIsBusy();
                                Kishin.GodCancel("BUSY");
                                Kishin.stop = true;
                            }
                            else if (msg == "GOD RESIGN")
                            {
                                Native.GodResign();
                                Kishin.GodCancel("RESIGN");
                                Kishin.stop = true;
                            }
                            else if (msg == "MAINTENANCE") // メンテナンス
                            {
                                Maintenace = true;
                                GoOpening();
                            }
                            else if (msg == "GOSTORE")
                            {
                                GoStore = true;
                                GoOpening();
                            }
                            else if (msg == "LOGIN INVALID") // ID不正
                            {
                                if (Application.loadedLevelName == "Shogi")
                                {
                                    LoginInvalid = true;
                                    GoOpening();
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else if (msg == "NOBODY") // 対局相手が見つからない
                            {
                                AskGame();
                            }
                            else if (arg[0] == "SERVER_BUSY") // サーバービジー
                            {
                                // An empty title plus the text keeps the pairs Opening dequeues;
                                // without text only the scene change happens.
                                if (arg.Length >= 2)
                                {
                                    AlertQueue.Enqueue(string.Empty);
                                    AlertQueue.Enqueue(arg[1]);
                                }
                                GoOpening();
                            }
                            else if (arg[0] == "FRIENDS") // ログイン友達
                            {
                                if (arg.Length >= 2)
                                {
                                    // One per comma-separated entry, e.g. 'FRIENDS a,b,c' gives 3;
                                    // a line with no list gives 0.
                                    string[] friends = arg[1].Split(',');
                                    FriendManager.loginFriendNum = friends.Length;
                                }
                                else
                                {
                                    FriendManager.loginFriendNum = 0;
                                }
                            }
                            else if (arg[0] == "EX")
                            {
                                // Lazy groups split at the first two spaces, so 'EX INFO {json}'
                                // yields type INFO and the JSON keeps inner spaces; bad JSON or
                                // missing keys leave the totals unchanged.
                                Regex r = new Regex(@"(.*?) (.*?) (.*)");
                                Match m = r.Match(msg);
                                try
                                {
                                    JSONObject json = new JSONObject(m.Groups[3].Value);
                                    switch (m.Groups[2].Value)
                                    {
                                        case "INFO":
                                            TotalGameNum.SetTotalGame(int.Parse(json["total_games"].ToString()), float.Parse(json["total_games_d"].ToString(), CultureInfo.InvariantCulture));
                                            break;
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }
                            else if (msg == "CANCELED")
                            {
                                Application.LoadLevel("opening");
                            }
                            else if (msg == "TOOLATE")
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                            break;
                    }
                }
            }
        }
        msg = null;
        return false;
    }

    // recv 関数
    private static void DoRead(IAsyncResult ar)
    {
        // Runs on a socket callback thread; any failure, including the one caused when
        // CloseConnect closes the stream, only sets closeTCPIP, which CloseConnect waits on.
        try
        {
            int read = stream.EndRead(ar);
            // Nothing read while the buffer has room means the server closed the connection.
            if (read == 0 && bytesRead < buff.Length)
            {
                throw new IOException();
            }
            bytesRead += read;
            EnqueueLines();
            CommnicationDisturbance[0] = false;
            // Reading resumes after the bytes kept by EnqueueLines.
            stream.BeginRead(buff, bytesRead, (buff.Length - bytesRead), new AsyncCallback(DoRead), null);
        }
        catch (Exception)
        {
            closeTCPIP = true;
        }
    }

    //アプリがバックグラウンドに入ったら通信切断
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            CloseConnect();
        }
        else
        {
            // The pause closed the socket, so this PING reconnects through Send.
            Send("PING");
        }
    }

    //ゲーム終了時に通信を終了する
    void OnApplicationQuit()
    {
        CloseConnect();
    }

    //サーバに接続
    private static void Connect()
    {
        // Outside the try, so connecting over a live socket throws to the caller; Send checks
        // closeTCPIP first.
        if (!closeTCPIP)
        {
            throw new Exception();
        }
        try
        {
            client = new TcpClient();
            client.ReceiveTimeout = client.SendTimeout = 100000;
            client.Connect(ip, port);
            stream = client.GetStream();
            writer = new StreamWriter(stream);
            // A partial line of the old connection is dropped, as the new data starts at 0.
            bytesRead = 0;
            stream.BeginRead(buff, 0, buff.Length, new AsyncCallback(DoRead), null);
            if (!client.Connected)
            {
                throw new Exception();
            }
            closeTCPIP = false;
        }
        catch (Exception)
        {
            closeTCPIP = true;
            if (client != null) client.Close();
        }
    }

    //通信切断
    private static void CloseConnect()
    {
        // Closing the stream makes the pending BeginRead fail, and DoRead then sets closeTCPIP;
        // the empty loop waits for that, so it relies on a read being pending.
        if (!closeTCPIP)
        {
            if (writer != null) writer.Close();
            if (stream != null) stream.Close();
            if (client != null) client.Close();
            while (!closeTCPIP)
            { }
        }
        writer = null;
        stream = null;
        client = null;
        pingPongCounter = 0;
    }

    // NEWS
    public static void News()
    {
        // Twenty characters drawn from int Range(65, 90), which excludes 90, are made once per run
        // and reused in every NEWS and NEWSEX.
        if (randomString == null)
        {
            string letters = string.Empty;
            for (int i = 0; i < 20; i++)
            {
                letters += ((char)UnityEngine.Random.Range(65, 90)).ToString();
            }
            randomString = letters;
        }
        string name = string.IsNullOrEmpty(Native.MyName()) ? "guest" : Native.MyName();
        string token = string.IsNullOrEmpty(Native.MyToken()) ? "guest" :  Native.MyToken();
        string addInfo = string.Format("os:{0}|ve:{1}|ud:{2}|sp:{3}|{4}",
                                        Native.MyTerminal(), Native.appVersion, Native.MyUdid(), Native.GetAuSmartPassId(), Log.GetLogData());
        // Guests send NEWS with the version; named players send NEWSEX without it, e.g. 'NEWS
        // <letters> 1.0 guest guest os:...|ve:...'.
        string command = name == "guest" ? "NEWS" : "NEWSEX";
        if (command == "NEWS")
        {
            Send(string.Format("{0} {1} {2} {3} {4} {5}", command, randomString, version,
                                        name, token, addInfo));
        }
        else
        {
            Send(string.Format("{0} {1} {2} {3} {4}", command, randomString,
                                        name, token, addInfo));
        }
    }

    // Opening へ遷移
    private static void GoOpening()
    {
        // Init runs before the scene load, so game state is cleared while the flags set by the
        // caller survive for Opening.
        Init();
        Application.LoadLevel("opening");
    }

    // messages にデータを書き込み
    private static void EnqueueLines()
    {
        int writtenByte = 0; // 読み込み済みの byte 数
        for (int b = 0; b < bytesRead; ++b)
        {
            if (buff[b] == delimiter[0])
            {
                byte[] lineBytes = new MemoryStream(buff, writtenByte, (b - writtenByte)).ToArray();
                string line = System.Text.Encoding.UTF8.GetString(lineBytes);

                // Any received line counts as a server reply and resets both timeout counters.
                pingPongCounter = disconnectLossCounter = 0;
                lock (messages)
                {
                    messages.Enqueue(line);
                }
                writtenByte = b + delimiter.Length;
            }
        }
        if (writtenByte != 0)
        {
            // Unfinished bytes move to the front, e.g. bytesRead 10 with a '\n' at index 5 moves
            // bytes 6 to 9 to 0 to 3 and leaves bytesRead 4.
            for (int m = writtenByte; m < bytesRead; m++)
            {
                buff[m - writtenByte] = buff[m];
            }
            bytesRead -= writtenByte;
        }
    }

    public static void SwitchConnection()
    {
        // Closes first so this PING reconnects to the newly read host and port.
        CloseConnect();
        ip = Native.GetGoldenHost();
        port = Native.GetGoldenPort();
        Send("PING");
    }
}
