/*
 * Stores practice results per local account in a single PlayerPrefs string and updates Elo-style
 * ratings and dan grades after each game against a bot level. The static games map is loaded
 * lazily by Init and keyed by account name. Each GameData holds UserData records that are created
 * as names are looked up. SetWin and SetLose find the account through Native.MyName and the bot
 * through the selected level's name; FinishGame then updates both records and Save writes the
 * whole map back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public static class PracticeShogiData
{
    private const string saveKey = "LocalShogiDatas_v125";

    class GameData
    {
        public string userName;

        public GameData(string name) : this(name, string.Empty) { }

        /// <summary>
        /// records holds space-separated UserData records. A name containing a space or comma would
        /// split wrongly, and a name repeated in records throws on Add.
        /// </summary>
        public GameData(string owner, string records)
        {
            users = new Dictionary<string, UserData>();

            userName = owner;

            if (string.IsNullOrEmpty(records))
            {
                return;
            }

            string[] recordList = records.Split(' ');
            foreach (string record in recordList)
            {
                string[] fields = record.Split(',');
                string name = fields[0];
                users.Add(name, new UserData(record));
            }
        }

        public Dictionary<string, UserData> users { get; private set; }

        /// <summary>
        /// Serialises as owner:record record ..., the form that Init and the two-argument
        /// constructor read back.
        /// </summary>
        public override string ToString()
        {
            string str = userName + ":";
            foreach (KeyValuePair<string, UserData> kv in users)
            {
                str += kv.Value.ToString() + " ";
            }
            str = str.Trim();
            return str;
        }

        public void Win(string cpuName)
        {
            FinishGame(GetPlayerData(), GetUserData(cpuName));
        }

        public void Lose(string cpuName)
        {
            FinishGame(GetUserData(cpuName), GetPlayerData());
        }

        /// <summary>
        /// Order matters: Won and Lost bump the counts first so GetKValue sees them, and the rating
        /// changes before the dan checks read it; Save then writes every account.
        /// </summary>
        private void FinishGame(UserData winPlayer, UserData losePlayer)
        {
            winPlayer.Won();
            losePlayer.Lost();

            winPlayer.UpdateRating(losePlayer);
            winPlayer.UpdateDan();
            losePlayer.UpdateDanOnLoss();

            PracticeShogiData.Save();
        }

        public UserData GetPlayerData()
        {
            return GetUserData(Native.MyName());
        }

        /// <summary>
        /// An unknown name is created on first lookup: the three bot names start at their level's
        /// dan as bots, and any other name starts at the selected level's dan as a human, e.g.
        /// rating 750 while Hard is selected.
        /// </summary>
        public UserData GetUserData(string name)
        {
            if (!users.ContainsKey(name))
            {
                int dan;
                bool isBot;
                switch (name)
                {
                    case "PonaQ30":
                        dan = PracticeSetting.GetLevelDan(PonanzaQuartette.Search.EvaluatorLevel.Easy);
                        isBot = true;
                        break;
                    case "PonaQ20":
                        dan = PracticeSetting.GetLevelDan(PonanzaQuartette.Search.EvaluatorLevel.Normal);
                        isBot = true;
                        break;
                    case "PonaQ10":
                        dan = PracticeSetting.GetLevelDan(PonanzaQuartette.Search.EvaluatorLevel.Hard);
                        isBot = true;
                        break;
                    default:
                        dan = PracticeSetting.GetLevelDan(PracticeSetting.GetLevel());
                        isBot = false;
                        break;
                }
                users.Add(name, new UserData(name, dan, isBot));
            }
            return users[name];
        }

        public int GetPlayerCount()
        {
            int count = 0;
            foreach (KeyValuePair<string, UserData> kv in users)
            {
                if (!kv.Value.isBot)
                {
                    count++;
                }
            }
            return count;
        }

        public class UserData
        {
            /// <summary>
            /// The passed dan only sets the rating (e.g. -8 gives 150); the stored dan field starts
            /// at -30 and the counts at 0.
            /// </summary>
            public UserData(string name, int dan, bool isBot)
                : this(name + "," + DanToRating(dan) + ",0,0,0,0,-30," + isBot)
            {
            }

            /// <summary>
            /// Fields in order are name, rating (invariant culture), win, winStreak, maxWinStreak,
            /// loss, dan and isBot; fewer than eight fields throws.
            /// </summary>
            public UserData(string data)
            {
                string[] fields = data.Split(',');

                name = fields[0];
                rating = float.Parse(fields[1], CultureInfo.InvariantCulture);
                win = int.Parse(fields[2]);
                winStreak = int.Parse(fields[3]);
                maxWinStreak = int.Parse(fields[4]);
                loss = int.Parse(fields[5]);
                dan = int.Parse(fields[6]);
                isBot = bool.Parse(fields[7]);
            }

            public string name { get; private set; }
            public float rating { get; private set; }
            public int win { get; private set; }
            public int winStreak { get; private set; }
            public int maxWinStreak { get; private set; }
            public int loss { get; private set; }
            public int dan { get; private set; }
            public bool isBot { get; private set; }

            /// <summary>
            /// Writes the eight fields in the order the string constructor reads them, with the
            /// rating in invariant culture so a comma decimal separator cannot split the field.
            /// </summary>
            public override string ToString()
            {
                return name + "," + rating.ToString(CultureInfo.InvariantCulture) + "," + win + "," + winStreak + "," + maxWinStreak + "," + loss + "," + dan + "," + isBot;
            }

            /// <summary>
            /// winStreak is signed: positive values count consecutive wins and negative values
            /// consecutive losses, so a win after losses restarts it at 1 (e.g. -3 becomes 1).
            /// </summary>
            public void Won()
            {
                win++;

                if (winStreak >= 0)
                {
                    winStreak++;
                }
                else
                {
                    winStreak = 1;
                }

                if (winStreak > maxWinStreak)
                {
                    maxWinStreak = winStreak;
                }
            }

            /// <summary>
            /// A loss after any wins restarts the streak at -1; otherwise it keeps falling, e.g. -2
            /// becomes -3.
            /// </summary>
            public void Lost()
            {
                loss++;

                if (winStreak <= 0)
                {
                    winStreak--;
                }
                else
                {
                    winStreak = -1;
                }
            }

            /// <summary>
            /// K falls linearly from 100 to 15 as games played go from 2 to 10: fewer than 2 gives
            /// 100 and more than 10 gives 15; for example, 6 games give (4 × 100 + 4 × 15) / 8 =
            /// 57.5.
            /// </summary>
            private float GetKValue(int win, int lose)
            {
                int sum = win + lose;
                float sStep1 = 2.0f;
                float sK = 100;
                float eStep1 = 10;
                float eK = 15;

                if (sum > eStep1) return eK;
                if (sum < sStep1) return sK;

                return 1.0f * ((eStep1 - sum) * sK + (sum - sStep1) * eK) / (eStep1 - sStep1);
            }

            public void UpdateRating(UserData lostPlayer)
            {
                float oldRating = rating;
                float oldLoserRating = lostPlayer.rating;

                // Each side moves by its own K, so the winner's gain and the loser's drop differ
                // unless their game counts give the same K; both diffs use the pre-game ratings.
                float k1 = GetKValue(win, loss);
                float k2 = GetKValue(lostPlayer.win, lostPlayer.loss);

                float diff1 = RatingDiff(k1, rating, lostPlayer.rating);
                float diff2 = RatingDiff(k2, rating, lostPlayer.rating);

                rating += diff1;
                lostPlayer.rating -= diff2;

                if (!isBot)
                {
                    CorrectFirstWinRating(lostPlayer);
                }

                float newRating = rating;
                float newLoserRating = lostPlayer.rating;

                string debugStr = string.Format("k1:{0},k2:{1},diff1:{2:0.0},diff2:{3:0.0}",
                    k1, k2, diff1, diff2);

                string gameResult = string.Format("lose[{5}:{0:0.0}=>{1:0.0}],win [{4}:{2:0.0}=>{3:0.0}]",
                    oldLoserRating, newLoserRating, oldRating, newRating,
                    name, lostPlayer.name);
            }

            /// <summary>
            /// Applies only when the loser has exactly one loss and still rates at least as high as
            /// this player; the winner then moves seven eighths of the way to the loser, e.g. 200
            /// against 800 gives 25 + 700 = 725.
            /// </summary>
            public void CorrectFirstWinRating(UserData lostPlayer)
            {
                if (lostPlayer.loss != 1)
                {
                    return;
                }
                if (rating > lostPlayer.rating)
                {
                    return;
                }
                rating = rating * 0.125f + lostPlayer.rating * 0.875f;
            }

            /// <summary>
            /// Promotes by one dan once the rating reaches the current dan's threshold, e.g. 450 at
            /// dan -6; UpdateDanOnLoss mirrors this downward.
            /// </summary>
            public void UpdateDan()
            {
                float rate = DanToRating(dan);
                if (rating >= rate)
                {
                    dan++;
                }
            }

            public void UpdateDanOnLoss()
            {
                float rate = DanToRating(dan);
                if (rating < rate)
                {
                    dan--;
                }
            }

            // k: k係数
            // ra,rb: A,Bのレート
            static float RatingDiff(float k, float ra, float rb)
            {
                // 期待値計算
                float ea = 1.0f / (1.0f + Mathf.Pow(10.0f, (rb - ra) / 400.0f));
                // Returns K times the winner's shortfall from a certain win; equal ratings give ea
                // = 0.5, so K 100 moves 50 points, while a 400-point favourite has ea ≈ 0.909 and
                // moves about 9.
                return k * (1.0f - ea);
            }

            private static float DanToRating(float dan)
            {
                // Each dan spans 150 points, with dan -9 at 0, so dan 0 is 1350; RatingToDan
                // inverts this.
                return (dan + 9) * 150.0f;
            }

            private static float RatingToDan(float rating)
            {
                // Gives a fractional dan capped at 8, e.g. 975 gives -9 + 6.5 = -2.5.
                return Mathf.Min(-9 + rating / 150.0f, 8);
            }

            private static string StringFromDan(float dan)
            {
                // Negative dans print their magnitude with one decimal before the grade suffix;
                // zero and above go to Utility.StringFromDan truncated; NaN fails both tests and
                // gives "--".
                if (dan < 0.0f)
                {
                    return string.Format("{0:0.0}級", -dan);
                }
                else if (dan >= 0)
                {
                    return Utility.StringFromDan((int)dan);
                }
                return "--";
            }

            public string GetDanName()
            {
                return StringFromDan(RatingToDan(rating));
            }
        }

        private static Dictionary<string, int> dv;
    }

    public static void SetWin()
    {
        GetGameData().Win(PracticeSetting.GetLevelPonaName());
    }

    public static void SetLose()
    {
        GetGameData().Lose(PracticeSetting.GetLevelPonaName());
    }

    public static int GetPlayerWin()
    {
        return GetGameData().GetPlayerData().win;
    }

    public static int GetPlayerLose()
    {
        return GetGameData().GetPlayerData().loss;
    }

    public static float GetPlayerRating()
    {
        return GetGameData().GetPlayerData().rating;
    }

    public static float GetRating()
    {
        return GetGameData().GetUserData(PracticeSetting.GetLevelPonaName()).rating;
    }

    /// <summary>
    /// Reads the current bot's loss count, which is the player's wins against that bot under this
    /// account.
    /// </summary>
    public static int GetWin()
    {
        return GetGameData().GetUserData(PracticeSetting.GetLevelPonaName()).loss;
    }

    /// <summary>
    /// Reads the bot's wins, which are the player's losses against it.
    /// </summary>
    public static int GetLose()
    {
        return GetGameData().GetUserData(PracticeSetting.GetLevelPonaName()).win;
    }

    public static int AccountNum()
    {
        return GetGameData().GetPlayerCount();
    }

    static GameData GetGameData()
    {
        return GetGameData(Native.MyName());
    }

    static GameData GetGameData(string name)
    {
        // The first access of any kind loads every account from PlayerPrefs; an unknown account
        // gets an empty GameData that is stored only after its first finished game.
        if (games == null)
        {
            Init();
        }

        if (!games.ContainsKey(name))
        {
            games.Add(name, new GameData(name));
        }

        return games[name];
    }

    /// <summary>
    /// Accounts are joined with '|', as in owner:record record|owner:record; an account with no
    /// records writes "owner:", which Init reads back as empty.
    /// </summary>
    static void Save()
    {
        string str = string.Empty;

        foreach (KeyValuePair<string, GameData> kv in games)
        {
            str += kv.Value.ToString() + '|';
        }

        str = str.Trim('|');

        PlayerPrefs.SetString(saveKey, str);
    }

    static Dictionary<string, GameData> games = null;
    /// <summary>
    /// Each entry is expected to look like "name:records". An entry without ':' throws on parts[1].
    /// </summary>
    static void Init()
    {
        games = new Dictionary<string, GameData>();

        string loadData = PlayerPrefs.GetString(saveKey);

        if (string.IsNullOrEmpty(loadData))
        {
            return;
        }

        string[] accounts = loadData.Split('|');
        foreach (string account in accounts)
        {
            string[] parts = account.Split(':');
            games.Add(parts[0], new GameData(parts[0], parts[1]));
        }
    }

    public static string GetPlayerDanName()
    {
        return GetGameData().GetPlayerData().GetDanName();
    }

    public static int GetPlayerDan()
    {
        return GetGameData().GetPlayerData().dan;
    }
}
