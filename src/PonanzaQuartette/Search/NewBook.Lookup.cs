/*
 * Picks an opening-book move at random, weighted by the table value found for the position after
 * each legal move. Keys holds position keys sorted for binary search, and Vals holds each key's
 * weight at the same index.
 */
using System;
using System.Collections.Generic;

namespace PonanzaQuartette.Search
{
    public partial class NewBook
    {
        /// <summary>
        /// Positions whose Stage is 55 or more are never looked up.
        /// </summary>
        private const int DepthMax = 55;
        private static ulong[] Keys;
        private static readonly int[] Vals;

        public static Move GetMove(Board pos)
        {
            if (pos.Stage >= DepthMax)
            {
                return null;
            }
            List<Pair<Move, int>> moves = new List<Pair<Move, int>>();
            // Each candidate is played and undone on the caller's board so the key is that of the
            // position after the move; the board ends as it began.
            foreach (Move move in new MoveGenerator(pos).AllLegalMoves())
            {
                pos.Do(move);
                ulong key = pos.FullKey();
                pos.UnDo(move);
                int weight;
                if (GetValue(key, out weight))
                {
                    moves.Add(new Pair<Move, int>(move, weight));
                }
            }
            int sumAll = 0;
            moves.ForEach(t => sumAll += t.Snd);
            // A summed weight under CountMin counts as no book knowledge.
            if (sumAll < CountMin)
            {
                return null;
            }
            Move chosen = null;
            int total = 0;
            Random random = new Random();
            // Running selection over the list: each move replaces the current pick when a draw
            // below the running total lands under its own weight.
            foreach (Pair<Move, int> pair in moves)
            {
                total += pair.Snd;
                // With weights 3 then 1, the first pick is certain (Next(3) is always below 3),
                // then it is replaced with chance 1/4, leaving odds of 3/4 and 1/4.
                chosen = (random.Next(total) < pair.Snd) ? pair.Fst : chosen;
            }
            return chosen;
        }

        private static bool GetValue(ulong key, out int val)
        {
            // A missing key gives a negative index.
            int index = Array.BinarySearch<ulong>(Keys, key);
            if (index < 0)
            {
                val = 0;
                return false;
            }
            val = Vals[index];
            return true;
        }
    }
}
