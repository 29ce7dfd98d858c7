using System;
using System.Collections.Generic;
using System.Linq;

namespace PonanzaQuartette.Search
{
    internal class Engine
    {
        public Engine()
        {
        }

        public List<string> LegalMoves(string csa)
        {
            // Moves arrive as one '|'-separated string; an empty string means the starting
            // position.
            List<string> csastr = (csa.Length == 0) ? (new List<string>()) : csa.Trim('|').Split('|').ToList();
            Engine.SfenStream stream = new Engine.SfenStream();
            csastr.ForEach(m => stream.Do(m));
            Board position = stream.Position;
            // Once a king stands on the square checked by IsTryState, no legal moves are listed.
            if (IsTryState(position))
            {
                return new List<string>();
            }
            List<Move> moves = new MoveGenerator(position).AllLegalMoves().ToList<Move>();
            return (from m in moves select stream.CsaString(m.ToUsiString())).ToList<string>();
        }

        public string Search(string csa)
        {
            List<string> csastr = (csa.Length == 0) ? (new List<string>()) : csa.Trim('|').Split('|').ToList();
            Engine.SfenStream stream = new Engine.SfenStream();
            csastr.ForEach(m => stream.Do(m));
            Board pos = stream.Position;
            // A book move is played before any other check, including the finished-position test.
            Move move = NewBook.GetMove(pos);
            if (move != null)
            {
                return stream.CsaString(move.ToUsiString());
            }
            if (IsTryState(pos))
            {
                return "TORYO";
            }
            Searcher searcher = new Searcher();
            List<Move> bestPv = new List<Move>();
            // Full-width window of plus or minus 30000 around the root.
            int score = searcher.Full(pos, -30000, 0x7530, 1, 0, 0, bestPv, false);
            // Resigns only late in the game (Stage 200 or more) with a score of -3000 or worse;
            // earlier losing scores still play the best line.
            if ((pos.Stage >= 200) && (score <= -3000))
            {
                return "TORYO";
            }
            if (bestPv.Count > 0)
            {
                return stream.CsaString(bestPv[0].ToUsiString());
            }
            // An empty principal variation means there is no move to play, so the engine resigns.
            return "TORYO";
        }

        /// <summary>
        /// True once either side's king is on its designated square, checked per side by its
        /// notation number.
        /// </summary>
        private bool IsTryState(Board pos)
        {
            if (Coord.Notation(pos.KingPos(0)) == 0x33)
            {
                return true;
            }
            return (Coord.Notation(pos.KingPos(1)) == 0x3b);
        }

        /// <summary>
        /// Replays CSA moves into a Board while keeping its own square-to-piece map, needed to name
        /// the moving piece in CSA output and to detect promotion.
        /// </summary>
        private class SfenStream
        {
            private Dictionary<string, string> board = new Dictionary<string, string>();
            public Board Position = new Board();
            /// <summary>
            /// Side to move for the next CSA string; Do flips it before applying each move.
            /// </summary>
            private string turn = "+";
            private static Dictionary<string, string> CsaToSfen;
            private static Dictionary<string, string> PromotePiece;

            static SfenStream()
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("FU", "P*");
                dictionary.Add("KY", "L*");
                dictionary.Add("KE", "N*");
                dictionary.Add("GI", "S*");
                dictionary.Add("KI", "G*");
                dictionary.Add("KA", "B*");
                dictionary.Add("HI", "R*");
                CsaToSfen = dictionary;
                Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
                dictionary2.Add("FU", "TO");
                dictionary2.Add("KY", "NY");
                dictionary2.Add("KE", "NK");
                dictionary2.Add("GI", "NG");
                dictionary2.Add("KA", "UM");
                dictionary2.Add("HI", "RY");
                PromotePiece = dictionary2;
            }

            public SfenStream()
            {
                for (int i = 1; i <= 9; i++)
                {
                    for (int j = 1; j <= 9; j++)
                    {
                        // Keys are file digit then rank digit, e.g. file 7 rank 3 gives "73".
                        string str = j.ToString() + i.ToString();
                        this.board.Add(str, string.Empty);
                    }
                }
                Dictionary<string, string> dictionary = this.board;
                dictionary["11"] = dictionary["19"] = dictionary["91"] = dictionary["99"] = "KY";
                dictionary["21"] = dictionary["29"] = dictionary["81"] = dictionary["89"] = "KE";
                dictionary["31"] = dictionary["39"] = dictionary["71"] = dictionary["79"] = "GI";
                dictionary["41"] = dictionary["49"] = dictionary["61"] = dictionary["69"] = "KI";
                dictionary["22"] = dictionary["88"] = "KA";
                dictionary["82"] = dictionary["28"] = "HI";
                dictionary["51"] = dictionary["59"] = "OU";
                dictionary["13"] = dictionary["23"] = dictionary["33"] = "FU";
                dictionary["43"] = dictionary["53"] = dictionary["63"] = "FU";
                dictionary["73"] = dictionary["83"] = dictionary["93"] = "FU";
                dictionary["17"] = dictionary["27"] = dictionary["37"] = "FU";
                dictionary["47"] = dictionary["57"] = dictionary["67"] = "FU";
                dictionary["77"] = dictionary["87"] = dictionary["97"] = "FU";
            }

            public string CsaString(string sfen)
            {
                // The turn mark is read after the earlier Do calls, so it names the side about to
                // move.
                string str = this.turn;
                string str2 = sfen.Substring(0, 2);
                string str3 = sfen.Substring(2, 2);
                // A USI drop starts with piece letter plus '*', e.g. "P*5e" becomes "+0055FU".
                foreach (KeyValuePair<string, string> pair in CsaToSfen)
                {
                    if (pair.Value == str2)
                    {
                        return (str + "00" + this.Revert(str3) + pair.Key);
                    }
                }
                str2 = this.Revert(str2);
                str = str + str2 + this.Revert(str3);
                // A five-character USI move ends in '+', so the CSA string carries the promoted
                // name of the piece on the origin square.
                if (sfen.Length == 5)
                {
                    str = str + PromotePiece[this.board[str2]];
                    return str;
                }
                str = str + this.board[str2];
                return str;
            }

            public void Do(string csa)
            {
                // Expected form is sign, from, to, piece, e.g. "+7776FU"; the sign is ignored and
                // the turn is tracked internally.
                if (csa.Length != 7)
                {
                    throw new ArgumentException("csa => " + csa);
                }
                this.turn = (this.turn == "+") ? "-" : "+";
                string from = csa.Substring(1, 2);
                string to = csa.Substring(3, 2);
                string piece = csa.Substring(5, 2);
                if (from == "00")
                {
                    if (this.board[to] != string.Empty)
                    {
                        throw new ArgumentException("csa => " + csa);
                    }
                    this.board[to] = piece;
                    string drop = CsaToSfen[piece] + this.Convert(to);
                    this.Position.Do(new Move(this.Position, drop));
                }
                else
                {
                    if (this.board[from] == string.Empty)
                    {
                        throw new ArgumentException("csa => " + csa);
                    }
                    // CSA names the piece after the move, so a name that differs from the one on
                    // the origin square means it promoted.
                    bool promote = this.board[from] != piece;
                    this.board[from] = string.Empty;
                    this.board[to] = piece;
                    string step = this.Convert(from) + this.Convert(to) + (promote ? "+" : string.Empty);
                    this.Position.Do(new Move(this.Position, step));
                }
            }

            private string Convert(string csaSq)
            {
                if (csaSq.Length != 2)
                {
                    throw new ArgumentException("csaSq => " + csaSq);
                }
                // Maps rank digit '1'..'9' to 'a'..'i', e.g. "76" becomes "7f".
                char ch = (char)((csaSq[1] + 'a') - '1');
                return (csaSq[0].ToString() + ch.ToString());
            }

            private string Revert(string sfenSq)
            {
                if (sfenSq.Length != 2)
                {
                    throw new ArgumentException("sfenSq => " + sfenSq);
                }
                int num = ((sfenSq[1] - 'a') + 1);
                return (sfenSq[0].ToString() + num);
            }
        }
    }
}
