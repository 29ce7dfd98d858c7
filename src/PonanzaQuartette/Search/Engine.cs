/*
 * Replays a game given as a pipe-separated string of CSA moves and answers with either the legal
 * replies or one chosen reply, both in CSA notation. Each public method builds a fresh SfenStream
 * and feeds it every move in order, so its CSA-keyed board and its Board position advance
 * together. Search tries the opening book first, then the try check, then a full search, and
 * answers "TORYO" when none of these yields a move. Engine moves come back as USI strings and are
 * turned into CSA by the same stream, which must still hold the position they were generated from.
 */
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
            // An empty string gives no moves; otherwise the outer pipes are trimmed, so
            // "|+7776FU|-3334FU|" splits into exactly two moves.
            List<string> csaMoves = (csa.Length == 0) ? (new List<string>()) : csa.Trim('|').Split('|').ToList();
            SfenStream stream = new SfenStream();
            csaMoves.ForEach(m => stream.Do(m));
            Board position = stream.Position;
            // A position in try state gets an empty list even when the generator could still list
            // moves.
            if (IsTryState(position))
            {
                return new List<string>();
            }
            List<Move> moves = new MoveGenerator(position).AllLegalMoves();
            // Each move is converted while the stream still holds the current position, because
            // CsaString reads the piece on the source square from it.
            return (from m in moves select stream.CsaString(m.ToUsiString())).ToList();
        }

        public string Search(string csa)
        {
            List<string> csaMoves = (csa.Length == 0) ? (new List<string>()) : csa.Trim('|').Split('|').ToList();
            SfenStream stream = new SfenStream();
            csaMoves.ForEach(m => stream.Do(m));
            Board pos = stream.Position;
            // A book hit returns at once, before the try check and the search.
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
            // The search fills bestPv with its principal variation; only its first move is played.
            int score = searcher.Full(pos, -Value.INF, Value.INF, 1, 0, 0, bestPv, false);
            // Both conditions must hold, so a score of -3000 or lower before Stage 200 still plays
            // on.
            if ((pos.Stage >= 200) && (score <= -3000))
            {
                return "TORYO";
            }
            if (bestPv.Count > 0)
            {
                return stream.CsaString(bestPv[0].ToUsiString());
            }
            return "TORYO";
        }

        /// <summary>
        /// True when the black king's notation is 51 or the white king's is 59, the same numbers as
        /// the squares where SfenStream places the kings at the start.
        /// </summary>
        private bool IsTryState(Board pos)
        {
            if (Coord.Notation(pos.KingPos(Color.Black)) == 51)
            {
                return true;
            }
            return (Coord.Notation(pos.KingPos(Color.White)) == 59);
        }

        /// <summary>
        /// Mirrors the game on a dictionary of CSA squares so that USI moves from the engine can be
        /// written back as CSA, which names the moving piece.
        /// </summary>
        private class SfenStream
        {
            /// <summary>
            /// Piece codes keyed by CSA square, file digit then rank digit, with an empty string
            /// for an empty square; colour is not stored and captured pieces are simply
            /// overwritten.
            /// </summary>
            private Dictionary<string, string> board = new Dictionary<string, string>();
            public Board Position = new Board();
            /// <summary>
            /// Side to move as a CSA sign; it starts at "+" and flips on every Do, so after one
            /// move it is "-".
            /// </summary>
            private string turn = "+";
            private static Dictionary<string, string> CsaToSfen;
            /// <summary>
            /// Gold and king have no entry, so a promotion of either throws KeyNotFoundException.
            /// </summary>
            private static Dictionary<string, string> PromotePiece;

            static SfenStream()
            {
                CsaToSfen = new Dictionary<string, string>();
                CsaToSfen.Add("FU", "P*");
                CsaToSfen.Add("KY", "L*");
                CsaToSfen.Add("KE", "N*");
                CsaToSfen.Add("GI", "S*");
                CsaToSfen.Add("KI", "G*");
                CsaToSfen.Add("KA", "B*");
                CsaToSfen.Add("HI", "R*");
                PromotePiece = new Dictionary<string, string>();
                PromotePiece.Add("FU", "TO");
                PromotePiece.Add("KY", "NY");
                PromotePiece.Add("KE", "NK");
                PromotePiece.Add("GI", "NG");
                PromotePiece.Add("KA", "UM");
                PromotePiece.Add("HI", "RY");
            }

            public SfenStream()
            {
                for (int rank = 1; rank <= 9; rank++)
                {
                    for (int file = 1; file <= 9; file++)
                    {
                        this.board.Add(file.ToString() + rank.ToString(), string.Empty);
                    }
                }
                // Both sides get the same codes because colour is not tracked.
                this.board["11"] = this.board["19"] = this.board["91"] = this.board["99"] = "KY";
                this.board["21"] = this.board["29"] = this.board["81"] = this.board["89"] = "KE";
                this.board["31"] = this.board["39"] = this.board["71"] = this.board["79"] = "GI";
                this.board["41"] = this.board["49"] = this.board["61"] = this.board["69"] = "KI";
                this.board["22"] = this.board["88"] = "KA";
                this.board["82"] = this.board["28"] = "HI";
                this.board["51"] = this.board["59"] = "OU";
                this.board["13"] = this.board["23"] = this.board["33"] = "FU";
                this.board["43"] = this.board["53"] = this.board["63"] = "FU";
                this.board["73"] = this.board["83"] = this.board["93"] = "FU";
                this.board["17"] = this.board["27"] = this.board["37"] = "FU";
                this.board["47"] = this.board["57"] = this.board["67"] = "FU";
                this.board["77"] = this.board["87"] = this.board["97"] = "FU";
            }

            public string CsaString(string sfen)
            {
                string csa = this.turn;
                string from = sfen.Substring(0, 2);
                string to = sfen.Substring(2, 2);
                // Drops are found by matching the two-character prefix against the CsaToSfen
                // values; "P*5e" with "+" to move gives "+0055FU".
                foreach (KeyValuePair<string, string> pair in CsaToSfen)
                {
                    if (pair.Value == from)
                    {
                        return (csa + "00" + this.Revert(to) + pair.Key);
                    }
                }
                from = this.Revert(from);
                csa = csa + from + this.Revert(to);
                // A five-character USI move ends in "+", so the promoted code of the source piece
                // is used; "8h2b+" with KA on "88" gives "+8822UM", and "7g7f" with FU on "77"
                // gives "+7776FU".
                if (sfen.Length == 5)
                {
                    return csa + PromotePiece[this.board[from]];
                }
                return csa + this.board[from];
            }

            /// <summary>
            /// Expects seven characters such as "+7776FU"; the leading sign is not read, the side
            /// comes from alternation.
            /// </summary>
            public void Do(string csa)
            {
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
                    // A drop onto an occupied square is rejected.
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
                    // Promotion is inferred when the code in the move differs from the code on the
                    // source square, e.g. FU on "23" moved as TO.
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
                // Maps the rank digit to a letter: "77" becomes "7g" since '7' + 'a' - '1' is 'g'.
                char ch = (char)((csaSq[1] + 'a') - '1');
                return (csaSq[0].ToString() + ch.ToString());
            }

            private string Revert(string sfenSq)
            {
                if (sfenSq.Length != 2)
                {
                    throw new ArgumentException("sfenSq => " + sfenSq);
                }
                // Inverse of Convert: "7g" becomes "77".
                int rank = ((sfenSq[1] - 'a') + 1);
                return (sfenSq[0].ToString() + rank);
            }
        }
    }
}
