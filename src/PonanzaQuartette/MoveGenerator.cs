using System;
using System.Collections.Generic;

namespace PonanzaQuartette
{
    /// <summary>
    /// 指し手生成: legal moves of the side to move, captures first, then by history.
    /// </summary>
    public class MoveGenerator
    {
        /// <summary>
        /// 履歴: indexed [moving piece code][destination]; raised by GoodMoveEntry.
        /// </summary>
        private static readonly int[][] history = new int[32][];

        private readonly Board pos;
        private readonly int turn;
        private readonly int king;

        /// <summary>
        /// Null when not in check; else the squares a move other than the king's must reach:
        /// the single checker and the squares between it and the king (none in double check).
        /// </summary>
        private readonly bool[] evasion;

        static MoveGenerator()
        {
            for (int piece = 0; piece < 32; piece++)
            {
                history[piece] = new int[221];
            }
        }

        public MoveGenerator(Board pos)
        {
            this.pos = pos;
            turn = pos.Turn;
            king = pos.KingPos(turn);
            if (pos.InCheck())
            {
                List<int> checkers = pos.InCheckAll();
                evasion = new bool[221];
                if (checkers.Count == 1)
                {
                    int inc = Coord.DeltaToInc(king - checkers[0]);
                    for (int sq = checkers[0]; sq != king; sq += inc)
                    {
                        evasion[sq] = true;
                    }
                }
            }
        }

        public List<Move> AllLegalMoves()
        {
            return Order(Legal(Generate(false)));
        }

        /// <summary>
        /// In check every evasion, else the captures (depth is not needed for either).
        /// </summary>
        public List<Move> Quiet(int depth)
        {
            return Order(Legal(Generate(evasion == null)));
        }

        /// <summary>
        /// Legal moves that give check (depth is not needed).
        /// </summary>
        public List<Move> CheckMove(int depth)
        {
            return Order(Legal(Generate(false)).FindAll(pos.IsCheckMove));
        }

        public static void GoodMoveEntry(Board pos, Move move, int depth)
        {
            int[] row = history[move.FromKind()];
            row[move.To()] = Math.Min(row[move.To()] + depth * depth, 1 << 20);
        }

        private List<Move> Generate(bool capturesOnly)
        {
            List<Move> moves = new List<Move>();
            foreach (int from in pos.PawnList[turn])
            {
                AddSteps(moves, from, capturesOnly);
            }
            foreach (int from in pos.PieceList[turn])
            {
                AddSteps(moves, from, capturesOnly);
            }
            if (!capturesOnly)
            {
                AddDrops(moves);
            }
            return moves;
        }

        private void AddSteps(List<Move> moves, int from, bool capturesOnly)
        {
            int piece = pos[from];
            foreach (int inc in Piece.Inc[piece])
            {
                for (int to = from + inc; ; to += inc)
                {
                    int capture = pos[to];
                    if (capture == Piece.Wall || (capture != Piece.Empty && Piece.ColorIs(capture) == turn))
                    {
                        break;
                    }
                    if (capture != Piece.Empty || !capturesOnly)
                    {
                        AddPromotions(moves, from, to, piece, capture);
                    }
                    if (capture != Piece.Empty || !Piece.IsSlider(piece, inc))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Promotion is offered when the move starts or ends in the far three ranks, and forced
        /// where the unpromoted piece could never move again.
        /// </summary>
        private void AddPromotions(List<Move> moves, int from, int to, int piece, int capture)
        {
            int kind = Piece.Abs(piece);
            bool canPromote = kind <= Piece.BR && kind != Piece.BG && (Rank(from) <= 3 || Rank(to) <= 3);
            if (canPromote)
            {
                moves.Add(new Move(from, to, piece, piece | Piece.PromoteBit, capture));
            }
            if (Rank(to) >= MinRank(kind))
            {
                moves.Add(new Move(from, to, piece, piece, capture));
            }
        }

        /// <summary>
        /// No drop where the piece could never move, no second unpromoted pawn on a file; in
        /// check only between the checker and the king.
        /// </summary>
        private void AddDrops(List<Move> moves)
        {
            bool[] pawnFile = new bool[10];
            foreach (int sq in pos.PawnList[turn])
            {
                pawnFile[Coord.X(sq)] = true;
            }
            for (int kind = Piece.BP; kind <= Piece.BR; kind++)
            {
                if (pos.Stand(turn, kind) == 0)
                {
                    continue;
                }
                int piece = turn == Color.White ? kind | Piece.WhiteBit : kind;
                for (int to = 38; to <= 182; to++)
                {
                    if (pos[to] == Piece.Empty && (evasion == null || evasion[to])
                        && Rank(to) >= MinRank(kind) && !(kind == Piece.BP && pawnFile[Coord.X(to)]))
                    {
                        moves.Add(new Move(0, to, piece, piece, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Drops the moves that leave one's own king attacked and pawn drops that mate.
        /// </summary>
        private List<Move> Legal(List<Move> moves)
        {
            List<Move> legal = new List<Move>(moves.Count);
            foreach (Move move in moves)
            {
                bool ok;
                if (move.From() == king)
                {
                    pos.Do(move);
                    ok = !pos.IsAttack(pos.Turn, move.To());
                    pos.UnDo(move);
                }
                else if (evasion != null && !evasion[move.To()])
                {
                    ok = false;
                }
                else
                {
                    ok = move.IsDrop() ? !IsPawnDropMate(move) : !IsPinned(move.From(), move.To());
                }
                if (ok)
                {
                    legal.Add(move);
                }
            }
            return legal;
        }

        /// <summary>
        /// True when the piece shields its king from an enemy slider and leaves that line.
        /// </summary>
        private bool IsPinned(int from, int to)
        {
            int inc = Coord.DeltaToInc(king - from);
            if (inc == 0 || Math.Abs(inc) >= 33 || Coord.DeltaToInc(king - to) == inc)
            {
                return false;
            }
            int sq = from + inc;
            while (pos[sq] == Piece.Empty)
            {
                sq += inc;
            }
            if (sq != king)
            {
                return false;
            }
            sq = from - inc;
            while (pos[sq] == Piece.Empty)
            {
                sq -= inc;
            }
            int piece = pos[sq];
            return sq != to && piece != Piece.Wall && Piece.ColorIs(piece) != turn && Piece.IsSlider(piece, inc);
        }

        private bool IsPawnDropMate(Move move)
        {
            if (!move.IsDropPawn() || move.To() + Piece.PawnInc[turn] != pos.KingPos(Color.Opp(turn)))
            {
                return false;
            }
            pos.Do(move);
            bool mate = new MoveGenerator(pos).Quiet(0).Count == 0;
            pos.UnDo(move);
            return mate;
        }

        /// <summary>
        /// 段: counted from the mover's far side, 1 to 9.
        /// </summary>
        private int Rank(int sq)
        {
            return turn == Color.Black ? Coord.Y(sq) : 10 - Coord.Y(sq);
        }

        /// <summary>
        /// The nearest rank to the far side where an unpromoted piece of this kind can stand.
        /// </summary>
        private static int MinRank(int kind)
        {
            return kind == Piece.BN ? 3 : kind == Piece.BP || kind == Piece.BL ? 2 : 1;
        }

        private static List<Move> Order(List<Move> moves)
        {
            Move[] sorted = moves.ToArray();
            int[] keys = new int[sorted.Length];
            for (int i = 0; i < sorted.Length; i++)
            {
                Move m = sorted[i];
                // MVV-LVA for captures, above every quiet move.
                keys[i] = m.IsCapture()
                    ? -(1 << 30) - Material.ExchangeValue[m.Capture()] * 16384 + Material.PieceValue[m.FromKind()]
                    : -history[m.FromKind()][m.To()];
            }
            Array.Sort(keys, sorted);
            return new List<Move>(sorted);
        }
    }
}
