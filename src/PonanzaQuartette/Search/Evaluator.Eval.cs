/*
 * Computes the static evaluation for search. Each piece's square, seen from one king, becomes a
 * feature index; the indices are looked up in a king-distance weight table, summed, divided by 128
 * and added to Material.Value. The public Eval turns that Black-side score into the side to move's
 * score and then shifts it by Config.Level. Everything is recomputed from the Board on each call;
 * only the Random is shared between calls.
 */
using System;
using System.Linq;

namespace PonanzaQuartette.Search
{
    public static partial class Evaluator
    {

        #region eval

        /// <summary>
        /// Weights are stored multiplied by 128 and divided back once per evaluation, so fractions
        /// survive the summing.
        /// </summary>
        private const int Scale = 128;

        /// <summary>
        /// Indexed [king square][MakeList index], both read as squares through Coord; the inner
        /// value is 7*128/36 = 24 when they share a file or rank and falls as both axes part.
        /// </summary>
        private static readonly int[][] simpleWeight = (from i in Enumerable.Range(0, 90) // i = kingsq
                                               select (from j in Enumerable.Range(0, Piece1IndexMax) // j = kp index
                                                       let x = Coord.X(i)
                                                       let y = Coord.Y(i)
                                                       let p = Coord.X(j)
                                                       let q = Coord.Y(j)
                                                       let fileGap = Math.Abs(x - p)
                                                       let rankGap = Math.Abs(y - q)
                                                       select (7 - Math.Min(fileGap, rankGap)) * Scale / 36
                                                       ).ToArray()
                                              ).ToArray();

        /// <summary>
        /// Base offset per piece code, added to the 0..80 square index from Convert; codes 14 to 17
        /// share one base.
        /// </summary>
        private static readonly int[] bBoardIndex = new int[] {
           -1,   0,  45,  90, 135, 180, 225, 270, 315,
          360,
          405, 450, 495,
          540, 585, 585, 585, 585, 630, 675, 720
        };

        private static readonly int[] wBoardIndex = new int[] {
           -1,   0,  45,  90, 135, 180, 225, 270, 315,
          360,
          405, 450, 495,
          540, 585, 585, 585, 585, 630, 675, 720
        };

        /// <summary>
        /// Hand-piece bases by piece type: 1..7 for Black's hand and 11..17 for White's, with the
        /// count held (1, 2, ...) added on top.
        /// </summary>
        private static readonly int[] bStandIndex = new int[] {
        -1,
        765,  //1 (1+  0)
        775,  //4 (1+  4)
        785,  //7 (1+  8)
        795, //12 (1+ 12)
        805, //16 (1+ 16)
        815, //19 (1+ 20)
        825, //20 (1+ 24)
        -1,
        -1,
        -1,
        835, //1 (1+  0)
        845, //4 (1+  4)
        855, //7 (1+  8)
        865, //12 (1+ 12)
        875, //16 (1+ 16)
        885, //19 (1+ 20)
        895, //20 (1+ 24)
        -1
        };
        /// <summary>
        /// The two hand ranges are swapped against bStandIndex, so each list sees its own side's
        /// hand in the first range.
        /// </summary>
        private static readonly int[] wStandIndex = new int[] {
        -1,
        835, //1 (1+  0)
        845, //4 (1+  4)
        855, //7 (1+  8)
        865, //12 (1+ 12)
        875, //16 (1+ 16)
        885, //19 (1+ 20)
        895, //20 (1+ 24)
        -1,
        -1,
        -1,
        765,  //1 (1+  0)
        775,  //4 (1+  4)
        785,  //7 (1+  8)
        795, //12 (1+ 12)
        805, //16 (1+ 16)
        815, //19 (1+ 20)
        825, //20 (1+ 24)
        -1
        };

        private static Random random = new Random();

        public static int Eval(Board pos)
        {
            var result = Eval(pos, pos.Turn);
            // Easy flips the sign; Normal and Hard add noise from Random.Next, whose upper bound
            // is exclusive (-300..299 and -10..9); any other level leaves the score as it is.
            switch (Config.Level)
            {
                case EvaluatorLevel.Easy:
                    result = -result;
                    break;
                case EvaluatorLevel.Normal:
                    result += random.Next(-300, 300);
                    break;
                case EvaluatorLevel.Hard:
                    result += random.Next(-10, 10);
                    break;
            }

            // Notation 51 is file 5, rank 1 and 59 is file 5, rank 9; a side to move whose king
            // stands there gets 10000 added after the level step.
            if (pos.Turn == Color.Black && Coord.Notation(pos.KingPos(Color.Black)) == 51)
                return result + 10000;
            else if (pos.Turn == Color.White && Coord.Notation(pos.KingPos(Color.White)) == 59)
                return result + 10000;
            else
                return result;
        }

        /// <summary>
        /// 評価関数
        /// </summary>
        private static int Eval(Board pos, int color)
        {
            int[] blist;
            int[] wlist;

            // Blist is scored against Black's folded king square and Wlist against White's, so
            // each side weighs pieces by distance from its own king.
            MakeList(pos, out blist, out wlist);

            var value = 0;
            var bksq = SimpleKingPos(pos, Color.Black);
            var wksq = SimpleKingPos(pos, Color.White);

            foreach (var i in blist)
                value += simpleWeight[bksq][i];

            foreach (var j in wlist)
                value -= simpleWeight[wksq][j];

            // Integer division truncates toward zero: a positional sum of 300 adds 2, and -300
            // adds -2.
            value = value / Scale + Material.Value(pos);

            return color == Color.Black ? value : -value;
        }

        /// <summary>
        /// リストを作る
        /// </summary>
        private static void MakeList(Board pos, out int[] Blist, out int[] Wlist)
        {
            var c = pos.Turn;
            // These flags choose whether Convert mirrors files for each side: Black's is true when
            // its king is on file 5 or higher, White's when its king is on file 5 or lower.
            var leftHasCastled = (Coord.X(pos.KingPos(Color.Black)) >= 5);
            var rightHasCastled = (Coord.X(pos.KingPos(Color.White)) <= 5);

            // The side to move's list is one slot longer to hold the opponent king, which only the
            // branches below add to that list.
            if (c == 0)
            {
                Blist = new int[39];
                Wlist = new int[38];
            }
            else
            {
                Blist = new int[38];
                Wlist = new int[39];
            }

            var bi = 0;
            var wi = 0;

            // Every pawn of either colour goes into both lists, using its own colour's code from
            // Piece.Pawn.
            for (var n = 0; n <= 1; n++)
            {
                var pawn = Piece.Pawn[n];
                foreach (var sq in pos.PawnList[n])
                {
                    Blist[bi++] = bBoardIndex[pawn] + Convert(sq, false, leftHasCastled);
                    Wlist[wi++] = wBoardIndex[pawn] + Convert(sq, true, rightHasCastled);
                }
            }

            foreach (var sq in pos.PieceList[Color.Black])
            {
                var piece = pos[sq];
                // A Black Piece.BK with White to move goes only into Wlist; otherwise every code
                // except 8 goes into both lists.
                if (piece == Piece.BK && c == Color.White)
                    Wlist[wi++] = wBoardIndex[piece] + Convert(sq, true, rightHasCastled);
                else if (piece != 8)
                {
                    Blist[bi++] = bBoardIndex[piece] + Convert(sq, false, leftHasCastled);
                    Wlist[wi++] = wBoardIndex[piece] + Convert(sq, true, rightHasCastled);
                }
            }

            foreach (var sq in pos.PieceList[Color.White])
            {
                var piece = pos[sq];
                // Mirror case: Piece.WK with Black to move goes only into Blist; White codes pass
                // through Piece.Abs before indexing.
                if (piece == Piece.WK && c == Color.Black)
                    Blist[bi++] = bBoardIndex[Piece.Abs(piece)] + Convert(sq, false, leftHasCastled);
                else if (piece != 24)
                {
                    Blist[bi++] = bBoardIndex[Piece.Abs(piece)] + Convert(sq, false, leftHasCastled);
                    Wlist[wi++] = wBoardIndex[Piece.Abs(piece)] + Convert(sq, true, rightHasCastled);
                }
            }

            // One entry per piece held: holding two of type p adds base + 1 and base + 2.
            for (var p = 1; p <= 7; p++)
            {
                for (var i = 1; i <= pos.Stand(Color.Black, p); i++)
                {
                    Blist[bi++] = bStandIndex[p] + i;
                    Wlist[wi++] = wStandIndex[p] + i;
                }
                for (var i = 1; i <= pos.Stand(Color.White, p); i++)
                {
                    Blist[bi++] = bStandIndex[p + 10] + i;
                    Wlist[wi++] = wStandIndex[p + 10] + i;
                }
            }
        }

        /// <summary>
        ///座標転換
        /// </summary>
        private static int Convert(int sq, bool reverse, bool kingisLeft)
        {
            // For columns 4..12 and rows 2..10, a is 0..80, and the else branch mirrors the
            // columns; e.g. sq 38 gives 0 unmirrored and 8 mirrored.
            int a;
            if (kingisLeft)
                a = (sq / 17 - 2) * 9 + sq % 17 - 4;
            else
                a = (sq / 17 - 2) * 9 + 12 - sq % 17;

            if (reverse)
                a = 80 - a;

            return a;
        }

        private static int SimpleKingPos(Board pos, int color)
        {
            if (color == Color.Black)
            {
                var bksq = pos.KingPos(Color.Black);
                // Folds the board in half: the distance to the nearer side column is 0..4, five
                // per row, so rows 2..10 give 0..44; e.g. row 10, column 8 gives 40 + 4 = 44.
                return 5 * (bksq / 17 - 2) + Math.Min(bksq % 17 - 4, 12 - bksq % 17);
            }
            else
            {
                var wksq = pos.KingPos(Color.White);
                // Rows are counted from the far edge (10 - row), so White's king on row 10 adds
                // nothing from the rank term.
                return 5 * (10 - wksq / 17) + Math.Min(wksq % 17 - 4, 12 - wksq % 17);
            }
        }

        #endregion
    }
}
