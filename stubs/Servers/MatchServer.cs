// Stand-in for the game's match server (Native.GetGoldenHost():GetGoldenPort()): the '\n'-terminated
// UTF-8 line protocol of MyTcpip (messages shaped as MyDummyTcpip builds them). Every game is
// played against the server's own engine player, PonanzaQuartette.Search.Engine.
// Control line for testers: "ADMIN <line>" sends <line> to every other connection ("\t" = tab);
// "ADMIN DROP" closes every other connection (their games stay, RECONNECT resumes them).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PonanzaQuartette;
using PonanzaQuartette.Search;

namespace Servers
{
    class MatchServer
    {
        const string BotName = "ponaserver";
        const int TotalGamesBase = 1200000;
        const double GamesPerSecondBase = 0.8;
        /// <summary>Seconds past the client's clock before the server calls its time out itself.</summary>
        const int Grace = 10;

        readonly TcpListener listener;
        readonly string convention;
        readonly int godPoints, thinkMs;
        readonly object gate = new object();
        readonly object engineLock = new object();
        readonly List<Conn> conns = new List<Conn>();
        readonly Dictionary<string, Game> games = new Dictionary<string, Game>();
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        readonly Player bot = new Player { Name = BotName, Avatar = "0014", IsBot = true, Dan = -6, Rating = 1200 };
        readonly DateTime started = DateTime.UtcNow;
        int gamesPlayed, lastConnId, lastGameNo;
        Timer clock;

        public MatchServer(int port, string convention, int godPoints, int thinkMs)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.convention = string.IsNullOrEmpty(convention) ? "-" : convention;
            this.godPoints = godPoints;
            this.thinkMs = thinkMs;
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            Config.Level = EvaluatorLevel.Normal;
            Think(string.Empty, 0);   // loads the book once, as MyDummyTcpip does ("定跡ロード")
            listener.Start();
            clock = new Timer(_ => CheckClocks(), null, 1000, 1000);
            new Thread(() =>
            {
                while (true)
                {
                    var conn = new Conn(listener.AcceptTcpClient(), Interlocked.Increment(ref lastConnId));
                    lock (gate) conns.Add(conn);
                    new Thread(() => Serve(conn)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(Conn c)
        {
            Console.WriteLine("match #{0} connected", c.Id);
            try
            {
                var reader = new StreamReader(c.Tcp.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.TrimEnd('\r');
                    if (line.Length == 0) continue;
                    Console.WriteLine("match #{0} < {1}", c.Id, line);
                    try { Handle(c, line); }
                    catch (Exception e) { Console.WriteLine("match #{0} error: {1}", c.Id, e); }
                }
            }
            catch (Exception) { }
            c.Close();
            lock (gate) conns.Remove(c);
            Game g = c.Game;
            if (g != null) lock (g) if (g.Conn == c) g.Conn = null;
            Console.WriteLine("match #{0} closed", c.Id);
        }

        void Handle(Conn c, string line)
        {
            string[] words = line.Split(' ');
            Game g = c.Game;
            switch (words[0])
            {
                case "PING":
                    c.Send("PONG");
                    break;
                case "NEWS":      // NEWS rand version name token addInfo (guest)
                    Login(c, words.Length > 3 ? words[3] : "guest", true);
                    break;
                case "NEWSEX":    // NEWSEX rand name token addInfo
                    Login(c, words.Length > 2 ? words[2] : "guest", false);
                    break;
                case "RECONNECT": // RECONNECT name token gameId version
                    Reconnect(c, words[1], words.Length > 3 ? words[3] : string.Empty);
                    break;
                case "ASKGAME":   // ASKGAME name token version t:mode
                    string mode = words.Where(x => x.StartsWith("t:")).Select(x => x.Substring(2)).FirstOrDefault() ?? string.Empty;
                    AskGame(c, words[1], mode);
                    break;
                case "AGREE":
                    if (g != null) Agree(g);
                    break;
                case "CANCELASK":
                    lock (gate)
                    {
                        if (g != null && !g.Started) { games.Remove(g.Id); c.Game = null; }
                    }
                    c.Send("CANCELED");
                    break;
                case "TORYO":
                case "TIMEOUT":
                    if (g == null) break;
                    lock (g)
                    {
                        if (!g.Started || g.Over) break;
                        if (words[0] == "TIMEOUT") g.ClientLeft = 0;
                        Finish(g, false, words[0] == "TORYO" ? "client resigned" : "client timed out");
                    }
                    break;
                case "GOD":
                    God(c, g);
                    break;
                case "ADMIN":
                    Admin(c, line.Length > 6 ? line.Substring(6).Replace("\\t", "\t") : string.Empty);
                    break;
                default:
                    if (g != null && (line[0] == '+' || line[0] == '-')) ClientMove(g, line);
                    break;
            }
        }

        void Login(Conn c, string name, bool guest)
        {
            int loginNum, total;
            string friends;
            lock (gate)
            {
                c.Name = name;
                c.Guest = guest || name == "guest";
                loginNum = conns.Count;
                friends = string.Join(",", conns.Where(o => o != c && o.Name != null && !o.Guest && o.Name != name)
                                                .Select(o => o.Name).Distinct());
                total = TotalGamesBase + gamesPlayed;
            }
            c.Send("LOGIN:" + name + " OK");
            c.Send(string.Format("NEWS {0}\t{1}\t-\t-\t{2}\t{3}", loginNum, convention,
                "対局サーバー（代役）: 相手は" + BotName + "です", "これまでの対局数: " + total + "局"));
            c.Send(friends.Length > 0 ? "FRIENDS " + friends : "FRIENDS");
            c.Send(string.Format(CultureInfo.InvariantCulture, "EX INFO {{\"total_games\":{0},\"total_games_d\":{1:0.0##}}}",
                total, GamesPerSecondBase + gamesPlayed / Math.Max(1.0, (DateTime.UtcNow - started).TotalSeconds)));
        }

        void Reconnect(Conn c, string name, string gameId)
        {
            Game g;
            lock (gate)
            {
                c.Name = name;
                c.Guest = name == "guest";
                games.TryGetValue(gameId, out g);
            }
            if (g == null)
            {
                c.Send("LOGIN:" + name + " OK");
                c.Send("ABORTED " + gameId);
                return;
            }
            lock (g)
            {
                c.Game = g;
                g.Conn = c;
                c.Send("LOGIN:" + name + " OK");
                // What could not be delivered while the client was away, in order.
                foreach (string m in g.Pending) c.Send(m);
                g.Pending.Clear();
            }
        }

        void AskGame(Conn c, string name, string mode)
        {
            Game old = c.Game;
            if (old != null) lock (old) if (old.Conn == c) old.Conn = null;
            bool bullet = mode.StartsWith("sb");
            Game g;
            lock (gate)
            {
                c.Name = name;
                string key = name.ToLowerInvariant();
                if (!players.TryGetValue(key, out Player me))
                {
                    me = new Player { Name = key, Avatar = "0001", Dan = -10, Rating = 1000, God = godPoints };
                    players[key] = me;
                }
                int limit = bullet ? 180 : 600;
                g = new Game
                {
                    Id = string.Format("{0}-{1}-{2:yyyyMMdd_HHmmss}-{3}", BotName, key, DateTime.Now, ++lastGameNo),
                    Prefix = bullet ? "sb" : string.Empty,
                    Client = me,
                    ClientSente = Random.Shared.Next(2) == 0,
                    ClientLeft = limit,
                    BotLeft = limit,
                    StartTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    WinBonus = Math.Clamp(100 + (bot.Rating - me.Rating) / 4, 10, 500) / (bullet ? 2 : 1),
                    Conn = c,
                };
                g.Xml = GameXml(g);
                games[g.Id] = g;
                c.Game = g;
            }
            Console.WriteLine("match game {0}: {1} is {2}, {3} s{4}", g.Id, g.Client.Name, g.ClientSente ? "sente" : "gote",
                g.ClientLeft, mode.EndsWith("/f") ? ", friend mode" : string.Empty);
            lock (g) Send(g, g.Xml);
        }

        void Agree(Game g)
        {
            lock (g)
            {
                if (g.Started) return;
                g.Started = true;
                Send(g, "GAME_START " + g.Id + " " + g.Xml);
            }
            if (g.ClientSente)
            {
                Task.Run(() =>
                {
                    List<string> legal = Legal(string.Empty);
                    lock (g)
                    {
                        if (g.Over) return;
                        ClientToMove(g, legal);
                        Send(g, MoveXml(g, "NULL", legal, g.BotLeft));
                    }
                });
            }
            else
            {
                Task.Run(() => BotTurn(g));
            }
        }

        /// <summary>A move from the client: "+7776FU,T12". Anything not legal now is ignored.</summary>
        void ClientMove(Game g, string line)
        {
            string[] parts = line.Split(',');
            lock (g)
            {
                if (!g.Started || g.Over || !g.ClientTurn || g.GodRun || !g.Legal.Contains(parts[0])) return;
                double used = (DateTime.UtcNow - g.TurnStart).TotalSeconds;
                if (parts.Length > 1 && parts[1].StartsWith("T") &&
                    double.TryParse(parts[1].Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out double t))
                {
                    used = t;
                }
                g.ClientLeft -= Math.Max(0, used);
                if (g.ClientLeft < 0)
                {
                    Finish(g, false, "client's time ran out");
                    return;
                }
                Play(g, parts[0]);
                g.ClientTurn = false;
            }
            Task.Run(() => BotTurn(g));
        }

        /// <summary>The engine's move (on a worker). False when the game ended.</summary>
        bool BotTurn(Game g)
        {
            string csa;
            lock (g)
            {
                if (g.Over) return false;
                csa = g.Csa;
            }
            var watch = Stopwatch.StartNew();
            string move = Think(csa, thinkMs);
            List<string> legal = move == "TORYO" ? null : Legal(csa + move + "|");
            lock (g)
            {
                if (g.Over) return false;
                if (move == "TORYO")
                {
                    Send(g, "TORYO");
                    Finish(g, true, BotName + " resigned");
                    return false;
                }
                g.BotLeft -= Math.Max(1, Math.Ceiling(watch.Elapsed.TotalSeconds));
                if (g.BotLeft < 0)
                {
                    Finish(g, true, BotName + "'s time ran out");
                    return false;
                }
                Play(g, move);
                if (!g.GodRun) ClientToMove(g, legal);
                g.Legal = legal;
                Send(g, MoveXml(g, move, legal, g.BotLeft));
                if (legal.Count == 0)
                {
                    Finish(g, false, "client has no legal move");
                    return false;
                }
                return true;
            }
        }

        /// <summary>Kishin: the engine plays the client's next five moves for it.</summary>
        void God(Conn c, Game g)
        {
            if (g == null) { c.Send("GOD BUSY"); return; }
            string csa;
            lock (g)
            {
                if (!g.Started || g.Over || !g.ClientTurn || g.GodRun) { Send(g, "GOD BUSY"); return; }
                if (g.Client.God <= 0) { Send(g, "GOD NOPOINT"); return; }
                g.GodRun = true;
                csa = g.Csa;
            }
            Task.Run(() =>
            {
                string move = Think(csa, thinkMs);
                if (move != "TORYO") lock (gate) g.Client.God--;
                for (int i = 0; i < 5; i++)
                {
                    if (i > 0)
                    {
                        lock (g)
                        {
                            if (g.Over) return;
                            csa = g.Csa;
                        }
                        move = Think(csa, thinkMs);
                    }
                    lock (g)
                    {
                        if (g.Over) return;
                        if (move == "TORYO")
                        {
                            // The client's side is lost: no run (or no more of it).
                            Send(g, "GOD RESIGN");
                            break;
                        }
                        Play(g, move);
                        g.ClientTurn = false;
                        Send(g, MoveXml(g, move, new List<string>(), g.ClientLeft));
                    }
                    if (!BotTurn(g)) return;
                }
                lock (g)
                {
                    g.GodRun = false;
                    if (!g.Over) ClientToMove(g, g.Legal);
                }
            });
        }

        void Admin(Conn from, string line)
        {
            List<Conn> others;
            lock (gate) others = conns.Where(o => o != from).ToList();
            foreach (Conn o in others)
            {
                if (line == "DROP") o.Close();
                else o.Send(line);
            }
        }

        /// <summary>Ends the client's turn timer on the server's side: its clock ran out long ago.</summary>
        void CheckClocks()
        {
            List<Game> list;
            lock (gate) list = games.Values.ToList();
            foreach (Game g in list)
            {
                lock (g)
                {
                    if (g.Started && !g.Over && g.ClientTurn && !g.GodRun &&
                        (DateTime.UtcNow - g.TurnStart).TotalSeconds > g.ClientLeft + Grace)
                    {
                        g.ClientLeft = 0;
                        Finish(g, false, "client's time ran out (no move)");
                    }
                }
            }
        }

        // ---- game state (callers hold the game's lock) ----

        void Play(Game g, string move)
        {
            g.Csa += move + "|";
            g.Ply++;
        }

        void ClientToMove(Game g, List<string> legal)
        {
            g.Legal = legal;
            g.ClientTurn = true;
            g.TurnStart = DateTime.UtcNow;
        }

        void Finish(Game g, bool clientWon, string reason)
        {
            if (g.Over) return;
            g.Over = true;
            g.ClientTurn = false;
            Player winner = clientWon ? g.Client : bot, loser = clientWon ? bot : g.Client;
            lock (gate)
            {
                Stats w = winner.Mode(g.Prefix), l = loser.Mode(g.Prefix);
                w.Win++;
                w.Streak = Math.Max(w.Streak, 0) + 1;
                winner.MaxStreak = Math.Max(winner.MaxStreak, w.Streak);
                winner.Points += g.WinBonus;
                l.Loss++;
                l.Streak = Math.Min(l.Streak, 0) - 1;
                winner.LastPlayed = loser.Name;
                loser.LastPlayed = winner.Name;
                gamesPlayed++;
            }
            Console.WriteLine("match game {0} over after {1} moves: {2}, {3} wins", g.Id, g.Ply, reason, winner.Name);
            Send(g, GameXml(g));
        }

        /// <summary>To the game's connection, or kept for the next RECONNECT when there is none.</summary>
        void Send(Game g, string line)
        {
            Conn c = g.Conn;
            if (c == null || !c.Send(line)) g.Pending.Add(line);
        }

        // ---- messages ----

        string MoveXml(Game g, string prev, List<string> moves, double timeLeft)
        {
            return "<root><status>ok</status><ply>" + g.Ply + "</ply><id>" + g.Id + "</id><moves_list>" +
                string.Concat(moves.Select(m => m + "|")) + "</moves_list><prev_move>" + prev + "</prev_move><time_left>" +
                (int)Math.Max(0, Math.Floor(timeLeft)) + "</time_left></root>";
        }

        string GameXml(Game g)
        {
            lock (gate)
            {
                Player sente = g.ClientSente ? g.Client : bot, gote = g.ClientSente ? bot : g.Client;
                return "<root><start_time>" + g.StartTime + "</start_time><name>" + g.Id + "</name><win_bonus>" + g.WinBonus +
                    "</win_bonus><sente>" + PlayerXml(sente, g.Prefix) + "</sente><gote>" + PlayerXml(gote, g.Prefix) + "</gote></root>";
            }
        }

        static string PlayerXml(Player p, string prefix)
        {
            Stats s = p.Mode(prefix);
            string Tag(string name, object value) => "<" + name + ">" + SecurityElement.Escape(value.ToString()) + "</" + name + ">";
            return Tag("is_bot", p.IsBot ? "true" : "false") + Tag(prefix + "dan", s.Dan) + Tag(prefix + "win_streak", s.Streak) +
                Tag("name", p.Name) + Tag("base", 0) + Tag(prefix + "win", s.Win) + Tag(prefix + "loss", s.Loss) +
                Tag("avatar", p.Avatar) + Tag("max_win_streak", p.MaxStreak) + Tag("num_god", p.IsBot ? 0 : p.God) +
                Tag("last_played_player", p.LastPlayed) + Tag("rating", p.Rating) + Tag("points", p.Points);
        }

        // ---- engine (one search at a time: its tables are shared) ----

        string Think(string csa, int minMs)
        {
            var watch = Stopwatch.StartNew();
            string move;
            try
            {
                lock (engineLock) move = new Engine().Search(csa);
            }
            catch (Exception e)
            {
                Console.WriteLine("match engine error: {0}", e);
                move = "TORYO";
            }
            int rest = minMs - (int)watch.ElapsedMilliseconds;
            if (rest > 0) Thread.Sleep(rest);
            return move;
        }

        List<string> Legal(string csa)
        {
            try
            {
                lock (engineLock) return new Engine().LegalMoves(csa);
            }
            catch (Exception e)
            {
                Console.WriteLine("match engine error: {0}", e);
                return new List<string>();
            }
        }

        class Conn
        {
            public readonly TcpClient Tcp;
            public readonly int Id;
            public string Name;
            public bool Guest = true;
            public Game Game;
            readonly StreamWriter writer;
            bool closed;

            public Conn(TcpClient tcp, int id)
            {
                Tcp = tcp;
                Id = id;
                writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false));
            }

            public bool Send(string line)
            {
                lock (writer)
                {
                    if (closed) return false;
                    try
                    {
                        writer.Write(line + "\n");
                        writer.Flush();
                    }
                    catch (Exception)
                    {
                        closed = true;
                        return false;
                    }
                }
                if (line != "PONG") Console.WriteLine("match #{0} > {1}", Id, line.Length > 240 ? line.Substring(0, 150) + " ... " + line.Substring(line.Length - 85) : line);
                return true;
            }

            public void Close()
            {
                lock (writer) closed = true;
                try { Tcp.Close(); } catch (Exception) { }
            }
        }

        class Game
        {
            public string Id, Prefix, Xml, Csa = string.Empty;
            public Player Client;
            public bool ClientSente, Started, Over, ClientTurn, GodRun;
            public int Ply, WinBonus;
            public long StartTime;
            public double ClientLeft, BotLeft;
            public DateTime TurnStart;
            public List<string> Legal = new List<string>();
            public Conn Conn;
            public List<string> Pending = new List<string>();
        }

        class Player
        {
            public string Name, Avatar, LastPlayed = "None";
            public bool IsBot;
            public int Dan, Rating, Points, God, MaxStreak;
            readonly Dictionary<string, Stats> modes = new Dictionary<string, Stats>();

            /// <summary>The record of one game mode ("" normal, "sb" bullet).</summary>
            public Stats Mode(string prefix)
            {
                if (!modes.TryGetValue(prefix, out Stats s)) modes[prefix] = s = new Stats { Dan = Dan };
                return s;
            }
        }

        class Stats
        {
            public int Dan, Win, Loss, Streak;
        }
    }
}
