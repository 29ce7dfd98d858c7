/*
 * Score constants for search: mate scores lie within 1024 of ±INF, beyond ±EVALINF, and NONE marks
 * an unset bound.
 */
namespace PonanzaQuartette
{
    /// <summary>
    /// 評価値定数
    /// </summary>
    public static class Value
    {
        public const int NONE = -32767;
        public const int DRAW = 0;
        public const int INF = 30000;
        public const int EVALINF = INF - 1024;

        /// <summary>
        /// Being mated at height 3 scores -29997; heights below 1024 stay under -EVALINF, so IsMate
        /// reports them.
        /// </summary>
        public static int MateValue(int height) { return -INF + height; }

        public static bool RangeIsOK(int alpha, int beta, bool nodeisPV)
        {
            if (alpha == NONE) return false;
            if (beta == NONE) return false;
            if (!nodeisPV && alpha + 1 != beta) return false;

            return alpha < beta;
        }

        public static bool IsMate(int value)
        {
            if (value < -EVALINF || EVALINF < value)
                return true;
            return false;
        }
    }
}
