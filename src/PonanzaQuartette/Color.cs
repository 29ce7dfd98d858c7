namespace PonanzaQuartette
{
    /// <summary>
    /// 手番
    /// </summary>
    public static class Color
    {
        public const int Black = 0;
        public const int White = 1;

        /// <summary>
        /// 相手勢力を返す:記号
        /// </summary>
        public static int Opp(int color) { return color ^ 1; }
    }
}
