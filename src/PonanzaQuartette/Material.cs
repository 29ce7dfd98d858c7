/*
 * Scores a position in points from Black's side: king rank, pieces in hand, pawn count and pieces
 * on the board, with each Black term added and each White term subtracted. The second half of each
 * 32-entry table repeats the first, so a code and the code 16 above it share one value.
 */
namespace PonanzaQuartette
{
    public static class Material
    {
        #region value

        /// <summary>
        /// 駒の価値: 駒の種類
        /// </summary>
        public static readonly int[] PieceValue = new int[32]{
            0,
            100, 430, 450, 640, 690, 890, 1040,
            15000,
            420, 530, 540, 670, 0, 1150, 1300,
            0,
            100, 430, 450, 640, 690, 890, 1040,
            15000,
            420, 530, 540, 670, 0, 1150, 1300
        };

        /// <summary>
        /// 駒の交換値: 成駒か否か
        /// </summary>
        public static readonly int[] ExchangeValue = new int[32] {
            0,
            200, 860, 900, 1280, 1380, 1780, 2080,
            30000,
            520, 960, 990, 1310, 0, 2040, 2340,
            0,
            200, 860, 900, 1280, 1380, 1780, 2080,
            30000,
            520, 960, 990, 1310, 0, 2040, 2340
        };

        /// <summary>
        /// 持ち駒の価値
        /// </summary>
        private static readonly int[] StandPieceValue = new int[] {
            0, 115, 480, 510, 720, 780, 1110, 1770
        };

        /// <summary>
        /// 玉の段の価値: 手番ごと
        /// </summary>
        private static readonly int[][] KingRankValue = new int[][] {
            new int[] { 0, 1000, 800, 400, 200, 100, 50, -100, 0, 0 },
            new int[] { 0, 0, 0, -100, 50, 100, 200, 400, 800, 1000 }
        };

        public static int Value(Board pos)
        {
            int value = 0;

            // Rows are indexed by Coord.Y; Black's king earns most on rank 1 and White's on rank
            // 9, e.g. Black on rank 2 and White on rank 9 give 800 - 1000 = -200.
            value += KingRankValue[0][Coord.Y(pos.KingPos(Color.Black))] - KingRankValue[1][Coord.Y(pos.KingPos(Color.White))];
            {
                for (var p = 1; p <= 7; p++)
                {
                    value += StandPieceValue[p] * pos.Stand(Color.Black, p);
                    value -= StandPieceValue[p] * pos.Stand(Color.White, p);
                }
            }
            // Pawns are counted from PawnList instead of PieceList, at 100 each.
            value += (pos.PawnList[0].Count - pos.PawnList[1].Count) * PieceValue[1];
            pos.PieceList[0].ForEach(sq => value += PieceValue[pos[sq]]);
            pos.PieceList[1].ForEach(sq => value -= PieceValue[pos[sq]]);

            return value;
        }

        #endregion
    }
}
