using System;

namespace PonanzaQuartette
{
    /// <summary>
    /// 指し手: a drop has From 0 and the dropped piece as both FromKind and ToKind.
    /// </summary>
    public class Move
    {
        private const string DropLetters = "PLNSGBR";

        /// <summary>
        /// Zobrist numbers by piece code and square; Board's key is the XOR of the changes.
        /// Code 0 (no capture) stays all zero.
        /// </summary>
        private static readonly ulong[][] zobrist = new ulong[32][];

        private readonly int from;
        private readonly int to;
        private readonly int fromKind;
        private readonly int toKind;
        private readonly int capture;

        static Move()
        {
            Random random = new Random(1);
            byte[] bytes = new byte[8];
            for (int piece = 0; piece < 32; piece++)
            {
                zobrist[piece] = new ulong[221];
                for (int sq = 0; piece != 0 && sq < 221; sq++)
                {
                    random.NextBytes(bytes);
                    zobrist[piece][sq] = BitConverter.ToUInt64(bytes, 0);
                }
            }
        }

        public Move(int from, int to, int fromKind, int toKind, int capture)
        {
            this.from = from;
            this.to = to;
            this.fromKind = fromKind;
            this.toKind = toKind;
            this.capture = capture;
        }

        /// <summary>
        /// USI: "7g7f", "7g7f+" or "P*5e", read against the position before the move.
        /// </summary>
        public Move(Board pos, string usi)
        {
            to = Square(usi, 2);
            if (usi[1] == '*')
            {
                fromKind = toKind = (DropLetters.IndexOf(usi[0]) + 1) | (pos.Turn == Color.White ? Piece.WhiteBit : 0);
            }
            else
            {
                from = Square(usi, 0);
                fromKind = pos[from];
                toKind = usi.Length == 5 ? fromKind | Piece.PromoteBit : fromKind;
                capture = pos[to];
            }
        }

        public int From() { return from; }
        public int To() { return to; }
        public int FromKind() { return fromKind; }
        public int ToKind() { return toKind; }
        public int Capture() { return capture; }
        public bool IsDrop() { return from == 0; }
        public bool IsPromote() { return fromKind != toKind; }
        public bool IsCapture() { return capture != 0; }
        public bool IsDropPawn() { return IsDrop() && Piece.Abs(fromKind) == Piece.BP; }

        public ulong KeyDiff()
        {
            ulong diff = zobrist[toKind][to] ^ zobrist[capture][to];
            return IsDrop() ? diff : diff ^ zobrist[fromKind][from];
        }

        public string ToUsiString()
        {
            if (IsDrop())
            {
                return DropLetters[Piece.Abs(fromKind) - 1] + "*" + SquareString(to);
            }
            return SquareString(from) + SquareString(to) + (IsPromote() ? "+" : string.Empty);
        }

        /// <summary>
        /// File digit and rank letter at usi[i] to the board index: 7g is file 7, rank 7.
        /// </summary>
        private static int Square(string usi, int i)
        {
            return 17 * (usi[i + 1] - 'a' + 2) + 13 - (usi[i] - '0');
        }

        private static string SquareString(int sq)
        {
            return Coord.X(sq).ToString() + (char)('a' + Coord.Y(sq) - 1);
        }
    }
}
