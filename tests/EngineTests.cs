using System.Collections.Generic;
using System.Linq;
using PonanzaQuartette;
using PonanzaQuartette.Search;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The built-in engine, driven as MyDummyTcpip drives it: '|'-joined CSA history.
    /// </summary>
    public class EngineTests
    {
        // Bishops traded and Black's horse takes knight and lance before it is taken; White drops
        // a bishop on 2f pinning the 3g pawn, Black's pawn reaches 1b and a bishop stands on 3c,
        // White's pawn takes 7f. Black to move with N, L, P in hand.
        const string Midgame = "+7776FU|-3334FU|+8822UM|-9394FU|+2221UM|-9495FU|+2111UM|-8384FU|+1122UM|-3122GI|"
            + "+1716FU|-7172GI|+1615FU|-0026KA|+1514FU|-4142KI|+1413FU|-7374FU|+1312FU|-7475FU|+0033KA|-7576FU|";

        // The same game in USI, for Board.
        const string MidgameUsi = "7g7f 3c3d 8h2b+ 9c9d 2b2a 9d9e 2a1a 8c8d 1a2b 3a2b 1g1f 7a7b 1f1e B*2f 1e1d 4a4b"
            + " 1d1c 7c7d 1c1b 7d7e B*3c 7e7f";

        static List<string> Legal(string csa)
        {
            return new Engine().LegalMoves(csa);
        }

        static string[] From(List<string> moves, string square)
        {
            return moves.Where(m => m.Substring(1, 2) == square).OrderBy(m => m).ToArray();
        }

        [Fact]
        public void FirstMovesAreTheThirtyLegalOnes()
        {
            var expected = ("+1716FU +2726FU +3736FU +4746FU +5756FU +6766FU +7776FU +8786FU +9796FU +1918KY +9998KY"
                + " +3938GI +3948GI +7968GI +7978GI +4938KI +4948KI +4958KI +6958KI +6968KI +6978KI"
                + " +5948OU +5958OU +5968OU +2818HI +2838HI +2848HI +2858HI +2868HI +2878HI").Split(' ');
            Assert.Equal(expected.OrderBy(m => m), Legal("").OrderBy(m => m));
        }

        [Fact]
        public void MidgameListHoldsExactlyTheLegalMoves()
        {
            var moves = Legal(Midgame);
            Assert.Equal(138, moves.Count);
            Assert.Equal(moves.Count, moves.Distinct().Count());
            // Pawn on 1b: only the promoting step, as an unpromoted pawn on 1a could never move.
            Assert.Equal(new[] { "+1211TO" }, From(moves, "12"));
            // Lance: promotion offered on entering the far ranks, not before; 1b is its own pawn.
            Assert.Equal(new[] { "+1913KY", "+1913NY", "+1914KY", "+1915KY", "+1916KY", "+1917KY", "+1918KY" },
                From(moves, "19"));
            // Bishop on 3c: leaving or moving inside the far ranks, each move offered both ways.
            var bishop = new[] { "15", "22", "24", "42", "44", "55", "66", "77", "88" };
            Assert.Equal(bishop.SelectMany(to => new[] { "+33" + to + "KA", "+33" + to + "UM" }).OrderBy(m => m),
                From(moves, "33"));
            // Pawns on every file but 7 and none on 7a; lance not on rank 1, knight not on ranks 1-2.
            Assert.Equal(new[] { "+0073FU", "+0074FU", "+0075FU", "+0077FU", "+0078FU" },
                From(moves, "00").Where(m => m.EndsWith("FU")).ToArray());
            Assert.DoesNotContain(moves, m => m.StartsWith("+00") && m[4] == '1' && m.EndsWith("KY"));
            Assert.DoesNotContain(moves, m => m.StartsWith("+00") && m[4] <= '2' && m.EndsWith("KE"));
            Assert.Contains("+0032KY", moves);
            Assert.Contains("+0013KE", moves);
            // 3g is pinned by the bishop on 2f (toward the king on 5i); 2g may take that bishop.
            Assert.DoesNotContain("+3736FU", moves);
            Assert.Contains("+2726FU", moves);
        }

        [Fact]
        public void KingInCheckGetsOnlyEvasions()
        {
            // Bishop dropped on 3c checks 5a through 4b: take it, block by move or drop, or step aside
            // (not to 4b, still on the line).
            var evasions = Legal("+7776FU|-3334FU|+8822UM|-3122GI|+0033KA|");
            Assert.Equal(new[] { "-0042KA", "-2133KE", "-2233GI", "-4142KI", "-5152OU", "-5162OU", "-8242HI" },
                evasions.OrderBy(m => m));
        }

        [Fact]
        public void SearchPlaysBookMovesFirst()
        {
            Assert.Contains(new Engine().Search(""), new[] { "+7776FU", "+2726FU", "+5756FU", "+6766FU" });
            Assert.Contains(new Engine().Search("+7776FU|"), new[] { "-3334FU", "-8384FU", "-4344FU", "-5354FU" });
        }

        [Fact]
        public void EachLevelRepliesLegally()
        {
            var saved = Config.Level;
            try
            {
                foreach (EvaluatorLevel level in new[] { EvaluatorLevel.Easy, EvaluatorLevel.Normal, EvaluatorLevel.Hard })
                {
                    Config.Level = level;
                    string reply = new Engine().Search(Midgame);
                    Assert.Contains(reply, Legal(Midgame));
                }
            }
            finally
            {
                Config.Level = saved;
            }
        }

        [Fact]
        public void HardMatesInOneAndTheMatedSideResigns()
        {
            // White boxes its king in (4a G, 6a G, 4b B, 5b R, 6b S) and opens 4c; Black holds a knight.
            const string line = "+7776FU|-3334FU|+2726FU|-2233KA|+2625FU|-3342KA|+8822UM|-8252HI|+2221UM|-7162GI|"
                + "+2524FU|-4344FU|";
            var saved = Config.Level;
            try
            {
                Config.Level = EvaluatorLevel.Hard;
                string mated = line + new Engine().Search(line) + "|";
                Assert.Empty(Legal(mated));
                Assert.Equal("TORYO", new Engine().Search(mated));
            }
            finally
            {
                Config.Level = saved;
            }
        }

        [Fact]
        public void NoMovesOnceAKingReachesTheTrySquare()
        {
            // Black's king walks up the 5-file to 5a while White clears the way.
            const string line = "+5756FU|-5354FU|+5655FU|-5455FU|+5958OU|-7172GI|+5857OU|-5162OU|+5746OU|-6271OU|"
                + "+4655OU|-7374FU|+5554OU|-6162KI|+1716FU|-6273KI|+5453OU|-4132KI|+5352OU|-9394FU|";
            Assert.Contains("+5251OU", Legal(line));
            Assert.Empty(Legal(line + "+5251OU|"));
        }

        [Fact]
        public void DoUnDoRestoresBoardHandsAndKey()
        {
            var pos = new Board();
            foreach (string usi in MidgameUsi.Split(' '))
            {
                pos.Do(new Move(pos, usi));
            }
            var moves = new MoveGenerator(pos).AllLegalMoves();
            Assert.Contains(moves, m => m.IsCapture());
            Assert.Contains(moves, m => m.IsPromote());
            Assert.Contains(moves, m => m.IsDrop());
            foreach (Move move in moves)
            {
                var before = Snapshot(pos);
                pos.Do(move);
                pos.UnDo(move);
                Assert.Equal(before, Snapshot(pos));
            }
            // The key depends on the position only, not on the moves that reached it.
            Assert.Equal(Key("5i5h 3c3d 5h5i 3d3e"), Key("2h3h 3c3d 3h2h 3d3e"));
        }

        static string Snapshot(Board pos)
        {
            var squares = Enumerable.Range(0, 221).Select(sq => pos[sq]);
            var hands = Enumerable.Range(1, 7).SelectMany(p => new[] { pos.Stand(0, p), pos.Stand(1, p) });
            return string.Join(",", squares.Concat(hands)) + " " + pos.FullKey() + " " + pos.Turn + " "
                + pos.KingPos(0) + " " + pos.KingPos(1);
        }

        static ulong Key(string usiLine)
        {
            var pos = new Board();
            foreach (string usi in usiLine.Split(' '))
            {
                pos.Do(new Move(pos, usi));
            }
            return pos.FullKey();
        }
    }
}
