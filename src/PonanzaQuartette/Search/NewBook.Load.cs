using System;
using System.Collections.Generic;
using UnityEngine;

namespace PonanzaQuartette.Search
{
    /// <summary>
    /// 定跡: Resources/book.txt, loaded once. Each line is the USI moves from the starting
    /// position and the weight of the position they reach.
    /// </summary>
    public partial class NewBook
    {
        /// <summary>
        /// この数に足らなかったら、詰みの完全読み切り後どんどん捨てていく.
        /// </summary>
        private const int CountMin = 5;

        static NewBook()
        {
            SortedDictionary<ulong, int> book = new SortedDictionary<ulong, int>();
            TextAsset asset = Resources.Load("book") as TextAsset;
            foreach (string line in asset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] tokens = line.Split(' ');
                Board pos = new Board();
                for (int i = 0; i < tokens.Length - 1; i++)
                {
                    pos.Do(new Move(pos, tokens[i]));
                }
                ulong key = pos.FullKey();
                int weight;
                book.TryGetValue(key, out weight);
                book[key] = weight + int.Parse(tokens[tokens.Length - 1]);
            }
            Keys = new ulong[book.Count];
            Vals = new int[book.Count];
            book.Keys.CopyTo(Keys, 0);
            book.Values.CopyTo(Vals, 0);
        }
    }
}
