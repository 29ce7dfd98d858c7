using System;
using PonanzaQuartette.Player;

namespace PonanzaQuartette.Search
{
    public static partial class Evaluator
    {
        const int Black = 0;
        const int White = 1;
        const int Scale = 128;

        /// <summary>
        /// Row 0 scores pieces for Black, row 1 for White with every value negated, so summing one
        /// row per side gives a Black-minus-White score. Entry 0 is zero.
        /// </summary>
        static readonly int[][] simpleWeight = new int[][]
        {
              new int[]{ 0, 9450, 10875, 12300, 13800, 15300, 17100, 18600, 20400
                       , 22200, 9300, 9300, 9300, 9300, 9300, 9300, 9300, 9300, 9300
                       , 6000, 26700, 28800
                       },
              new int[]{ 0,-9450,-10875,-12300,-13800,-15300,-17100,-18600,-20400
                       ,-22200,-9300,-9300,-9300,-9300,-9300,-9300,-9300,-9300,-9300
                       ,-6000,-26700,-28800,
                       },
        };

        /// <summary>
        /// Piece2IndexMax equals Piece1IndexMax times (Piece1IndexMax + 1) divided by 2: 1629 ×
        /// 1630 / 2 = 1327635.
        /// </summary>
        const int Piece1IndexMax = 1629;
        const int Piece2IndexMax = 1327635;
        const int Piece3IndexMax = 119487150;
        static readonly int[] bBoardIndex;
        static readonly int[] wBoardIndex;
        static readonly int[] bStandIndex;
        static readonly int[] wStandIndex;
        private static Random random;
    }
}
