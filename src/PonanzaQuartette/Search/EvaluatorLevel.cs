/*
 * Names three evaluation strength levels; the match server selects Normal before its engine
 * searches.
 */
namespace PonanzaQuartette.Search
{
    /// <summary>
    /// 評価レベル
    /// </summary>
    public enum EvaluatorLevel
    {
        Easy,
        Normal,
        Hard,
    }
}
