/*
 * Converts board addresses to file, rank and record notation, and maps the gap between two
 * addresses to one step direction. Addresses run 17 to a row, so sq % 17 is the column and sq / 17
 * the row. The static constructor fills the step table once, before any lookup.
 */
namespace PonanzaQuartette
{
    /// <summary>
    /// 升目
    /// </summary>
    public static class Coord
    {
        static Coord()
        {
            // Knight jumps are two rows plus or minus one column; only the single jump is stored,
            // never a multiple.
            deltaToIncMask[deltaOffset - 35] = -35;
            deltaToIncMask[deltaOffset - 33] = -33;
            deltaToIncMask[deltaOffset + 33] = 33;
            deltaToIncMask[deltaOffset + 35] = 35;
            //8方向
            for (int i = 1; i < 9; i++)
            {
                deltaToIncMask[deltaOffset + -18 * i] = -18;
                deltaToIncMask[deltaOffset + -17 * i] = -17;
                deltaToIncMask[deltaOffset + -16 * i] = -16;
                deltaToIncMask[deltaOffset + -1 * i] = -1;
                deltaToIncMask[deltaOffset + 1 * i] = 1;
                deltaToIncMask[deltaOffset + 16 * i] = 16;
                deltaToIncMask[deltaOffset + 17 * i] = 17;
                deltaToIncMask[deltaOffset + 18 * i] = 18;
            }
        }

        /// <summary>
        /// X座標を返す:棋譜
        /// </summary>
        public static int X(int sq) { return 13 - sq % 17; }
        /// <summary>
        /// Y座標を返す:棋譜
        /// </summary>
        public static int Y(int sq) { return sq / 17 - 1; }
        /// <summary>
        /// 升目を棋譜に変換する
        /// </summary>
        public static int Notation(int sq)
        {
            // Addresses up to 31 give 0; otherwise sq 38 gives X = 13 - 4 = 9 and Y = 2 - 1 = 1,
            // so 91.
            return sq <= 31
                ? 0
                : 10 * X(sq) + Y(sq);
        }

        /// <summary>
        /// 番地間隔に對する增分を返す
        /// </summary>
        public static int DeltaToInc(int delta) { return deltaToIncMask[deltaOffset + delta]; }

        #region binding

        /// <summary>
        /// 144 is 18 * 8, the longest slide, so deltas -144..144 index 0..288; any delta not set in
        /// the constructor reads 0.
        /// </summary>
        const int deltaOffset = 144;
        /// <summary>
        /// 番地間隔に對する增分
        /// </summary>
        static int[] deltaToIncMask = new int[289];

        #endregion
    }
}
