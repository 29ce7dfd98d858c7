using UnityEngine;

namespace PonanzaQuartette.Search
{
    /// <summary>
    /// Only fixed book limits live here; the constants are private, so only this class can use
    /// them.
    /// </summary>
    public class NewBook
    {
        /// <summary>
        /// 思考した局面を格納する深さ.
        /// 一度に格納するのが最大この数だけ.
        /// </summary>
        private const int DepthMax = 55;
        
        /// <summary>
        /// この数に足らなかったら、詰みの完全読み切り後どんどん捨てていく.
        /// </summary>
        private const int CountMin = 5;
    }
}
