/*
 * Holds global settings: the maximum search height and the evaluation level that Evaluator.Eval
 * reads on every call.
 */
using PonanzaQuartette.Search;

namespace PonanzaQuartette
{
    public static class Config
    {
        /// <summary>
        /// 最大深さ
        /// </summary>
        public const int HeightMax = 1024;

        /// <summary>
        /// 評価レベル
        /// </summary>
        public static EvaluatorLevel Level = EvaluatorLevel.Easy;
    }
}
