/*
 * Keeps a shogi position on a one-dimensional board padded with wall squares, together with both
 * hands, a hash key, and per-side square lists that keep pawns apart from all other pieces. Do and
 * UnDo must be called in matched pairs: Do pushes the move, board key and hand key at index Stage
 * and then advances Stage, and UnDo rewinds Stage and restores the board key from that snapshot.
 * Attack queries go through a per-Stage cache that Do resets, so IsAttack, IsAttackAll and InCheck
 * always answer for the position at the current Stage. The key snapshots feed the repetition and
 * null-move scans, and the move stack feeds the recapture and pawn-drop checks on the previous
 * move.
 */
using System;
using System.Collections.Generic;

namespace PonanzaQuartette
{
    public class Board : ICloneable
    {
        /// <summary>
        /// Length of the padded board; every square index, king position and list entry is an index
        /// into an array of this size.
        /// </summary>
        private const int squareSize = 221;

        /// <summary>
        /// Added to a square difference before indexing pseudoAttackMask, so differences from -144
        /// to 144 map to indexes 0 to 288.
        /// </summary>
        private const int deltaOffset = 144;

        private const int Black = 0;

        private const int White = 1;

        /// <summary>
        /// Holds a piece code per square, 0 for empty and Piece.Wall for padding; because walls are
        /// not 0, they end the ray walks in IsAttack and IsCheckMove without bounds checks.
        /// </summary>
        private int[] square = new int[squareSize];

        private int[] kingPos = new int[2];

        /// <summary>
        /// Pieces in hand per side, indexed by unpromoted kind; StandKey and ToString read slots 1
        /// to 7.
        /// </summary>
        private int[][] stand = new int[2][];

        /// <summary>
        /// Updated by XOR with each move's KeyDiff in Do; it starts at 0 and leaves out the side to
        /// move and the hands, which FullKey adds.
        /// </summary>
        private ulong boardKey = 0;

        /// <summary>
        /// Shared one-element marker stored in the attack cache when IsAttack finds an attacker
        /// without collecting them; IsAttackAll compares by reference and recomputes when it sees
        /// it.
        /// </summary>
        private static readonly List<int> dummyTrue = new List<int>() { -1 };

        /// <summary>
        /// Squares of each side's non-pawn pieces, kings and promoted pawns included; entry order
        /// can change because promotions and undone captures append.
        /// </summary>
        public List<int>[] PieceList = new List<int>[2];

        /// <summary>
        /// Squares of each side's unpromoted pawns.
        /// </summary>
        public List<int>[] PawnList = new List<int>[2];

        /// <summary>
        /// The stacks below are indexed by Stage, so Stage must stay below 1024.
        /// </summary>
        private Move[] moveStack = new Move[1024];

        private int[] standKeyStack = new int[1024];

        private ulong[] boardKeyStack = new ulong[1024];

        /// <summary>
        /// Attack cache indexed [Stage][color][square]: null means not computed yet, an empty list
        /// means no attacker, dummyTrue means attacked, and any other list holds the attacker
        /// squares.
        /// </summary>
        private List<int>[][][] attackBoard = new List<int>[1024][][];

        /// <summary>
        /// Filled once by the static constructor and shared by all boards; indexed [piece
        /// code][deltaOffset + delta].
        /// </summary>
        private static bool[][] pseudoAttackMask;

        /// <summary>
        /// 0 for Black and 1 for White; Do and UnDo flip it.
        /// </summary>
        public int Turn
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of plies done since construction, and the write index of the key and move stacks.
        /// </summary>
        public int Stage
        {
            get;
            private set;
        }

        /// <summary>
        /// Always builds the standard starting position with Black to move and empty hands.
        /// </summary>
        public Board()
        {
            string sfen = "lnsgkgsnl/1r5b1/ppppppppp/9/9/9/PPPPPPPPP/1B5R1/LNSGKGSNL";
            string sideToMove = "b";
            string standStr = string.Empty;
            stand[Black] = new int[8];
            stand[White] = new int[8];
            PieceList[Black] = new List<int>();
            PieceList[White] = new List<int>();
            PawnList[Black] = new List<int>();
            PawnList[White] = new List<int>();
            // Only the root cache is allocated here; Do allocates deeper levels on first use.
            attackBoard[Stage] = new List<int>[2][];
            attackBoard[Stage][Black] = new List<int>[squareSize];
            attackBoard[Stage][White] = new List<int>[squareSize];

            // Every square starts as wall; parsing then overwrites only the 81 playable squares.
            for (int i = 0; i < square.Length; i++)
            {
                square[i] = Piece.Wall;
            }

            // sfen => square
            List<string> pieceToString = new List<string>
            {
                /*  0 */ string.Empty,
                /*  1 */ "P",
                /*  2 */ "L",
                /*  3 */ "N",
                /*  4 */ "S",
                /*  5 */ "G",
                /*  6 */ "B",
                /*  7 */ "R",
                /*  8 */ "K",
                /*  9 */ "+P",
                /* 10 */ "+L",
                /* 11 */ "+N",
                /* 12 */ "+S",
                /* 13 */ string.Empty,
                /* 14 */ "+B",
                /* 15 */ "+R",
                /* 16 */ string.Empty,
                /* 17 */ "p",
                /* 18 */ "l",
                /* 19 */ "n",
                /* 20 */ "s",
                /* 21 */ "g",
                /* 22 */ "b",
                /* 23 */ "r",
                /* 24 */ "k",
                /* 25 */ "+p",
                /* 26 */ "+l",
                /* 27 */ "+n",
                /* 28 */ "+s",
                /* 29 */ string.Empty,
                /* 30 */ "+b",
                /* 31 */ "+r",
            };

            // Each '/'-separated token is one rank, and an entry's index in pieceToString is
            // stored as the piece code that constants such as Piece.BK are compared with.
            string[] sfenToken = sfen.Split(new char[]{'/'});
            for (int y = 0; y < sfenToken.Length; y++)
            {
                // Rank y starts at index 38, and each next rank starts 17 later, so rank 1 starts
                // at 55.
                int sq = 38 + 17 * y;
                for (int i = 0; i < sfenToken[y].Length; i++)
                {
                    string pieceStr = new string(sfenToken[y][i], 1);
                    // A '+' joins the next character, so "+P" is read as one entry with code 9 and
                    // the loop index skips past it.
                    if (pieceStr == "+")
                    {
                        pieceStr += new string(sfenToken[y][++i], 1);
                    }

                    int emptyCount = 0;
                    // A digit writes that many empty squares; for example "1r5b1" gives one empty
                    // square, a rook, five empty squares, a bishop and one empty square, nine in
                    // all.
                    if (int.TryParse(pieceStr, out emptyCount))
                    {
                        for (int k = 0; k < emptyCount; k++)
                        {
                            square[sq++] = 0;
                        }
                    }
                    else
                    {
                        square[sq++] = pieceToString.IndexOf(pieceStr);
                    }
                }
            }

            // standStr => stand
            for (int i = 0; i < standStr.Length; i++)
            {
                string pieceStr = new string(standStr[i], 1);
                if (pieceStr == "-")
                {
                    break;
                }

                // One digit before a letter sets the count, so "2P" adds two pawns to Black's slot
                // 1, while a letter alone adds one.
                int n = 1;
                if (char.IsNumber(pieceStr, 0))
                {
                    n = int.Parse(pieceStr);
                    pieceStr = new string(standStr[++i], 1);
                }

                // Uppercase letters go to Black; lowercase ones are stored in White's hand at the
                // kind that Piece.Abs returns for their code.
                if (char.IsUpper(pieceStr, 0))
                {
                    stand[Black][pieceToString.IndexOf(pieceStr)] += n;
                }
                else
                {
                    stand[White][Piece.Abs(pieceToString.IndexOf(pieceStr))] += n;
                }
            }

            Turn = sideToMove == "b" ? Black : White;
            // Array.IndexOf takes the first square holding each king code.
            kingPos[Black] = Array.IndexOf(square, Piece.BK);
            kingPos[White] = Array.IndexOf(square, Piece.WK);

            // 補助リスト作成
            for (int sq = 0; sq < square.Length; sq++)
            {
                // Every square is scanned; pawns go to PawnList and every other piece of a color,
                // the king included, goes to PieceList.
                int piece = square[sq];
                if (Piece.ColorIsBlack(piece))
                {
                    if (piece == Piece.BP)
                    {
                        PawnList[Black].Add(sq);
                    }
                    else
                    {
                        PieceList[Black].Add(sq);
                    }
                }

                if (Piece.ColorIsWhite(piece))
                {
                    if (piece == Piece.WP)
                    {
                        PawnList[White].Add(sq);
                    }
                    else
                    {
                        PieceList[White].Add(sq);
                    }
                }
            }
        }

        /// <summary>
        /// Packs Black's hand counts into one int, pawns in the low bits and the other kinds from
        /// bit 6 up; for example, one pawn and one lance give 1 + 64 = 65. Only Black's hand is
        /// read.
        /// </summary>
        private int StandKey()
        {
            return stand[Black][1] +
                   (stand[Black][2] << 6) +
                   (stand[Black][3] << 10) +
                   (stand[Black][4] << 14) +
                   (stand[Black][5] << 18) +
                   (stand[Black][6] << 22) +
                   (stand[Black][7] << 25);
        }

        /// <summary>
        /// 手番にかかわらずdeltaを差分に加えたときにpieceが利きを
        /// 持つかどうかだけを確認する。
        /// </summary>
        private bool PseudoAttack(int piece, int delta)
        {
            // Reports only whether the piece kind can reach that difference along its step
            // pattern; the caller's walk checks for blockers.
            return pseudoAttackMask[piece][deltaOffset + delta];
        }

        /// <summary>
        /// Piece codes whose Piece.Inc entry is null keep a null mask row.
        /// </summary>
        static Board()
        {
            pseudoAttackMask = new bool[32][];
            for (int piece = 1; piece <= 31; piece++)
            {
                int[] inc = Piece.Inc[piece];
                if (inc == null)
                {
                    continue;
                }

                pseudoAttackMask[piece] = new bool[2 * deltaOffset + 1];
                foreach (int j in inc)
                {
                    // A non-sliding step marks only its own difference; a sliding step s marks s,
                    // 2s and so on up to 8s, the longest run on a 9-square line.
                    if (!Piece.IsSlider(piece, j))
                    {
                        pseudoAttackMask[piece][deltaOffset + j] = true;
                    }
                    else
                    {
                        for (int k = 1; k < 9; k++)
                        {
                            pseudoAttackMask[piece][deltaOffset + j * k] = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The white-to-move key is the black-to-move key with every bit flipped, so the same board
        /// and hands give different keys for the two sides.
        /// </summary>
        public ulong FullKey()
        {
            if (Turn == Black)
            {
                return boardKey ^ (ulong)StandKey();
            }
            else
            {
                return boardKey ^ (ulong)StandKey() ^ ulong.MaxValue;
            }
        }

        public int this[int sq]
        {
            get
            {
                return square[sq];
            }
        }

        public int Stand(int color, int absKind)
        {
            return stand[color][absKind];
        }

        public int KingPos(int color)
        {
            return kingPos[color];
        }

        /// <summary>
        /// Flips the side to move and takes the key snapshots before anything changes, so UnDo can
        /// restore boardKey from boardKeyStack without reversing the XOR.
        /// </summary>
        public void Do(Move move)
        {
            int prev = Turn;
            int opp = Color.Opp(prev);
            Turn = opp;

            moveStack[Stage] = move;
            boardKeyStack[Stage] = boardKey;
            standKeyStack[Stage] = StandKey();
            Stage++;
            // Each Stage's cache arrays are allocated once and then reused, so returning to a
            // depth only needs the clearing below.
            if (attackBoard[Stage] == null)
            {
                attackBoard[Stage] = new List<int>[2][];
                attackBoard[Stage][Black] = new List<int>[squareSize];
                attackBoard[Stage][White] = new List<int>[squareSize];
            }
            else
            {
                // 配列をクリアしないと駒を動かしたときに
                // 攻撃情報を取ることができない
                Array.Clear(attackBoard[Stage][Black], 0, attackBoard[Stage][Black].Length);
                Array.Clear(attackBoard[Stage][White], 0, attackBoard[Stage][White].Length);
            }

            // A null move is a pass: only the turn, the stacks and the cleared cache change.
            if (move == null)
            {
                return;
            }

            boardKey ^= move.KeyDiff();

            int from = move.From();
            int to = move.To();
            int fromKind = move.FromKind();
            int toKind = move.ToKind();
            int capture = move.Capture();

            // The king position follows fromKind, so a king move updates kingPos before the square
            // arrays change.
            if (fromKind == Piece.BK)
            {
                kingPos[Black] = to;
            }

            if (fromKind == Piece.WK)
            {
                kingPos[White] = to;
            }

            // A drop takes one piece from the mover's hand at its unsigned kind and adds the new
            // square to the matching list.
            if (move.IsDrop())
            {
                stand[prev][Piece.Abs(fromKind)]--;
                square[to] = toKind;

                if (toKind == Piece.Pawn[prev])
                {
                    PawnList[prev].Add(to);
                }
                else
                {
                    PieceList[prev].Add(to);
                }
            }
            else
            {
                square[from] = 0;
                square[to] = toKind;

                // A promoting pawn leaves PawnList and joins PieceList, where later Do and UnDo
                // calls look for it; a plain pawn move rewrites its entry in place.
                if (fromKind == Piece.Pawn[prev])
                {
                    int n = PawnList[prev].FindIndex(x => x == from);
                    if (move.IsPromote())
                    {
                        PawnList[prev].RemoveAt(n);
                        PieceList[prev].Add(to);
                    }
                    else
                    {
                        PawnList[prev][n] = to;
                    }
                }
                else
                {
                    int n = PieceList[prev].FindIndex(x => x == from);
                    PieceList[prev][n] = to;
                }

                // A captured piece goes into the mover's hand with the promote bit cleared; a
                // captured promoted pawn is found in PieceList, where its promotion put it.
                if (move.IsCapture())
                {
                    stand[prev][Piece.Abs(capture) & ~Piece.PromoteBit]++;
                    if (capture == Piece.Pawn[opp])
                    {
                        PawnList[opp].Remove(to);
                    }
                    else
                    {
                        PieceList[opp].Remove(to);
                    }
                }
            }
        }

        /// <summary>
        /// Must receive the same move that the last Do received, because it reads that move's
        /// fields to put the board back.
        /// </summary>
        public void UnDo(Move move)
        {
            int prev = Color.Opp(Turn);
            int opp = Turn;
            Turn = prev;

            moveStack[Stage] = null;
            boardKeyStack[Stage] = 0;
            standKeyStack[Stage] = 0;
            Stage--;

            if (move == null)
            {
                return;
            }

            // After Stage drops, boardKeyStack[Stage] is the key that Do saved before the move.
            boardKey = boardKeyStack[Stage];

            int from = move.From();
            int to = move.To();
            int fromKind = move.FromKind();
            int toKind = move.ToKind();
            int capture = move.Capture();

            if (fromKind == Piece.BK)
            {
                kingPos[Black] = from;
            }

            if (fromKind == Piece.WK)
            {
                kingPos[White] = from;
            }

            if (move.IsDrop())
            {
                stand[prev][Piece.Abs(fromKind)]++;
                square[to] = 0;

                if (fromKind == Piece.Pawn[prev])
                {
                    PawnList[prev].Remove(to);
                }
                else
                {
                    PieceList[prev].Remove(to);
                }
            }
            else
            {
                // The destination gets back the captured code, which is 0 when nothing was taken.
                square[from] = fromKind;
                square[to] = capture;

                // A destination kind equal to the pawn means an unpromoted pawn move; if instead
                // the piece started as a pawn, the move was a promotion and its square moves from
                // PieceList back to PawnList.
                if (toKind == Piece.Pawn[prev])
                {
                    int n = PawnList[prev].FindIndex(x => x == to);
                    PawnList[prev][n] = from;
                }
                else
                {
                    int n = PieceList[prev].FindIndex(x => x == to);
                    if (fromKind == Piece.Pawn[prev])
                    {
                        PieceList[prev].RemoveAt(n);
                        PawnList[prev].Add(from);
                    }
                    else
                    {
                        PieceList[prev][n] = from;
                    }
                }

                // Reverses the capture: one piece leaves the mover's hand and the captured square
                // goes back into the opponent's list.
                if (move.IsCapture())
                {
                    stand[prev][Piece.Abs(capture) & ~Piece.PromoteBit]--;
                    if (capture == Piece.Pawn[opp])
                    {
                        PawnList[opp].Add(to);
                    }
                    else
                    {
                        PieceList[opp].Add(to);
                    }
                }
            }
        }

        /// <summary>
        /// Answers whether color attacks square to in the current position and stores the answer in
        /// this Stage's cache.
        /// </summary>
        public bool IsAttack(int color, int to)
        {
            // do時の初期化した未確認データがあるならその情報を参照する
            List<int> att = attackBoard[Stage][color][to];
            if (att != null)
            {
                if (att.Count > 0)
                {
                    return true;
                }

                return false;
            }

            // 歩の利きだけ先に調査

            int pawn = Piece.Pawn[color];
            int pawnDelta = Piece.PawnInc[color];

            // A pawn attacks only the square one step ahead of it, so one lookup behind the target
            // covers every pawn without scanning PawnList.
            if (square[to - pawnDelta] == pawn)
            {
                attackBoard[Stage][color][to] = dummyTrue;
                return true;
            }

            // Only PieceList is scanned, so the pawn test above is needed; pieces whose step
            // pattern cannot reach the target are skipped before any walk.
            foreach (int i in PieceList[color])
            {
                int piece = square[i];
                int delta = to - i;

                //  1. 候補手に対する利きをPseudoAttack()にて判定
                //  2. 結果、利きが肯定ならば、より細かく調べる（つまりsquare[j] != 0 まで繰り返し）。
                if (PseudoAttack(piece, delta))
                {
                    int inc = Coord.DeltaToInc(delta);
                    int j = i;
                    // The walk steps from the attacker toward the target and stops at the first
                    // non-empty square, so a piece between them ends it without a hit.
                    do
                    {
                        j += inc;
                        if (j == to)
                        {
                            // 少し情報を残すことにする
                            attackBoard[Stage][color][to] = dummyTrue;
                            return true;
                        }
                    }
                    while (square[j] == 0);
                }
            }

            // An empty list records the negative result, so a repeat query at this Stage skips the
            // scan.
            attackBoard[Stage][color][to] = new List<int>();
            return false;
        }

        /// <summary>
        /// Asks whether the side not to move attacks the king of the side to move.
        /// </summary>
        public bool InCheck()
        {
            return IsAttack(Color.Opp(Turn), kingPos[Turn]);
        }

        /// <summary>
        /// Like IsAttack, but it gathers every attacker's square; a dummyTrue entry only says some
        /// attacker exists, so it is recomputed and replaced by the full list.
        /// </summary>
        public List<int> IsAttackAll(int color, int to)
        {
            List<int> att = attackBoard[Stage][color][to];
            if (att != null && att != dummyTrue)
            {
                return att;
            }

            List<int> attackFromList = new List<int>();

            // 歩の利きだけ先に調査

            int pawn = Piece.Pawn[color];
            int pawnDelta = Piece.PawnInc[color];

            // Only one square can hold a pawn attacking the target: the one directly behind it.
            if (square[to - pawnDelta] == pawn)
            {
                attackFromList.Add(to - pawnDelta);
            }

            foreach (int i in PieceList[color])
            {
                int piece = square[i];
                int delta = to - i;

                if (PseudoAttack(piece, delta))
                {
                    int inc = Coord.DeltaToInc(delta);
                    int j = i;
                    do
                    {
                        j += inc;
                        // The walk can run past an empty target, but it reaches the target at most
                        // once per piece, so each attacker is added once.
                        if (j == to)
                        {
                            attackFromList.Add(i);
                        }
                    }
                    while (square[j] == 0);
                }
            }

            attackBoard[Stage][color][to] = attackFromList;
            return attackFromList;
        }

        /// <summary>
        /// Returns the squares of every piece giving check to the side to move; an empty list means
        /// no check.
        /// </summary>
        public List<int> InCheckAll()
        {
            return IsAttackAll(Color.Opp(Turn), kingPos[Turn]);
        }

        /// <summary>
        /// Tests whether the mover's move gives check by reading the board before the move is done;
        /// it first looks for a direct check from the destination by the piece as it will stand
        /// there.
        /// </summary>
        public bool IsCheckMove(Move move)
        {
            // １手だけ調べてみる
            int to = move.To();
            int toKind = move.ToKind();
            int prev = Turn;
            int opp = Color.Opp(prev);
            int oppKingPos = kingPos[opp];

            foreach (int delta in Piece.Inc[toKind])
            {
                if (!Piece.IsSlider(toKind, delta))
                {
                    if (to + delta == oppKingPos)
                    {
                        return true;
                    }
                }
                else
                {
                    // Sliding steps walk until they reach the enemy king or any occupied square;
                    // the walls end the loop.
                    for (int k = 1; true; k++)
                    {
                        int sq = to + delta * k;
                        if (sq == oppKingPos)
                        {
                            return true;
                        }
                        else if (square[sq] != 0)
                        {
                            break;
                        }
                    }
                }
            }

            // A drop uncovers no line, so only board moves go on to the discovered-check test.
            if (move.IsDrop())
            {
                return false;
            }

            // 遠方駒の間に敵王がいないか
            int from = move.From();
            // The direction from the origin to the enemy king is the line the moving piece may
            // have been blocking.
            int inc = Coord.DeltaToInc(oppKingPos - from);

            if (inc == 0 || Math.Abs(inc) >= 33)
            {
                return false;
            }

            // The walk toward the king also stops at the destination, so a piece that stays on the
            // line keeps blocking and gives no discovered check.
            int ahead = from;
            do ahead += inc;
            while (square[ahead] == 0 && ahead != to);

            if (ahead != oppKingPos)
            {
                return false;
            }

            // Behind the origin, the first non-empty square must hold one of the mover's own
            // pieces that slides in this direction for the move to have uncovered it.
            int behind = from;
            do behind -= inc;
            while (square[behind] == 0 && behind != to);
            int piece = square[behind];

            return
            piece != 0 &&
            piece != Piece.Wall &&
            Piece.ColorIs(piece) == prev &&
            Piece.IsSlider(piece, inc);
        }

        /// <summary>
        /// Looks back at positions with the same side to move, every second ply within the last 20
        /// plies; with Stage 25 it checks stages 23, 21 and so on down to 5.
        /// </summary>
        public bool DetectRepetition(int height, out int val)
        {
            val = Value.NONE;
            for (int ss = Stage - 2; ; ss -= 2)
            {
                if (ss < 0 || ss < Stage - 20) return false;
                if (boardKey == boardKeyStack[ss])
                {
                    if (StandKey() == standKeyStack[ss])
                    {
                        // When board and hands both match, the position repeats, and the value
                        // depends on the parity of height: -INF when even, INF when odd.
                        val = height % 2 == 0 ? -Value.INF : Value.INF;
                        return true;
                    }
                    else
                    {
                        // When the board matches but the hands differ, the two lambdas compare the
                        // packed hand keys under a fixed mask, with the direction of the
                        // difference swapped for White; StandDec is StandInc with its first two
                        // arguments swapped.
                        Func<int, int, int, bool> StandInc = (newKey, oldKey, turn) =>
                        {
                            if (turn == 0)
                            {
                                return ((newKey - oldKey) & 153231904) == 0;
                            }
                            else
                            {
                                return ((oldKey - newKey) & 153231904) == 0;
                            }
                        };

                        Func<int, int, int, bool> StandDec = (newKey, oldKey, turn) =>
                        {
                            return StandInc(oldKey, newKey, turn);
                        };

                        if (StandInc(StandKey(), standKeyStack[ss], Turn))
                        {
                            val = Value.INF;
                            return true;
                        }
                        else
                        if (StandDec(StandKey(), standKeyStack[ss], Turn))
                        {
                            val = -Value.INF;
                            return true;
                        }
                        // When the hands differ, only the nearest earlier position with the same
                        // board is judged, and the scan stops there.
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Same scan as DetectRepetition but at odd distances, against positions with the other
        /// side to move; boardKey leaves out the side to move, so a match means the same board and
        /// hands with the turn passed.
        /// </summary>
        public bool DetectNullMove()
        {
            for (int ss = Stage - 1; ; ss -= 2)
            {
                if (ss < 0 || ss < Stage - 20)
                {
                    return false;
                }

                if (boardKey == boardKeyStack[ss] && StandKey() == standKeyStack[ss])
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// True when the previous move ended on to; false at the root or after a null move.
        /// </summary>
        public bool ReCapture(int to)
        {
            if (Stage == 0)
            {
                return false;
            }
            else
            {
                if (moveStack[Stage - 1] == null)
                {
                    return false;
                }
                else
                {
                    return moveStack[Stage - 1].To() == to;
                }
            }
        }

        /// <summary>
        /// Reports whether the previous move was a pawn drop; false at the root or after a null
        /// move.
        /// </summary>
        public bool PreMoveIsDropPawn()
        {
            if (Stage == 0)
            {
                return false;
            }
            else
            {
                if (moveStack[Stage - 1] == null)
                {
                    return false;
                }
                else
                {
                    return moveStack[Stage - 1].IsDropPawn();
                }
            }
        }

        /// <summary>
        /// MemberwiseClone shares every reference field, so each array and list is replaced before
        /// copying.
        /// </summary>
        public object Clone()
        {
            // 配列要素の深いコピーのみ実装
            Board board = (Board)MemberwiseClone();
            board.square = new int[squareSize];
            board.stand = new int[2][];
            board.stand[0] = new int[8];
            board.stand[1] = new int[8];
            board.kingPos = new int[2];
            board.PieceList = new List<int>[2];
            board.PawnList = new List<int>[2];
            board.moveStack = new Move[1024];
            board.boardKeyStack = new ulong[1024];
            board.standKeyStack = new int[1024];
            board.attackBoard = new List<int>[1024][][];

            Array.Copy(square, board.square, square.Length);
            Array.Copy(kingPos, board.kingPos, kingPos.Length);
            Array.Copy(stand[0], board.stand[0], stand[0].Length);
            Array.Copy(stand[1], board.stand[1], stand[1].Length);
            // Only the first Stage entries of the stacks are copied, and the Move objects are
            // shared by reference.
            Array.Copy(moveStack, board.moveStack, Stage);
            Array.Copy(boardKeyStack, board.boardKeyStack, Stage);
            Array.Copy(standKeyStack, board.standKeyStack, Stage);
            board.PieceList[0] = new List<int>(PieceList[0]);
            board.PieceList[1] = new List<int>(PieceList[1]);
            board.PawnList[0] = new List<int>(PawnList[0]);
            board.PawnList[1] = new List<int>(PawnList[1]);

            // The clone gets empty attack caches for Stage and up to two plies below it, so it
            // recomputes attack results instead of sharing lists with the original.
            for (int i = Math.Max(0, Stage - 2); i <= Stage; i++)
            {
                board.attackBoard[i] = new List<int>[2][];
                board.attackBoard[i][0] = new List<int>[squareSize];
                board.attackBoard[i][1] = new List<int>[squareSize];
            }

            return board;
        }

        /// <summary>
        /// Prints the playable squares rank by rank, with turn, stage, key, check, material and
        /// both hands beside the rows.
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;
            for (int i = 0; i < square.Length; i++)
            {
                // 番兵付きの座標のため１７で折り返す
                if ((i + 1) % 17 == 0)
                {
                    if (Coord.Y(i) == 1)
                        str += "\tturn\t=> " + (Turn == Black ? "black" : "white");
                    if (Coord.Y(i) == 2)
                        str += "\tstage\t=> " + Stage;
                    if (Coord.Y(i) == 3)
                        str += "\tkey\t=> " + boardKey.ToString("X");
                    // Calling InCheck here fills this Stage's attack cache as a side effect.
                    if (Coord.Y(i) == 4 && InCheck())
                        str += "\tinCheck!";
                    if (Coord.Y(i) == 5)
                        str += "\tMaterial=> " + Material.Value(this);
                    // 駒台の表示
                    if (Coord.Y(i) == 8)
                    {
                        str += "\tBstand\t=> ";
                        // Hand kinds 1 to 7 are printed with their counts, and kinds with none in
                        // hand are skipped.
                        for (int n = 1; n <= 7; n++)
                        {
                            if (stand[Black][n] > 0)
                                str += Piece.String[n] + stand[Black][n] + " ";
                        }
                    }
                    if (Coord.Y(i) == 9)
                    {
                        str += "\tWstand\t=> ";
                        for (int n = 1; n <= 7; n++)
                        {
                            if (stand[White][n] > 0)
                                str += Piece.String[n] + stand[White][n] + " ";
                        }
                    }
                    str += "\n   ";
                }
                int piece = square[i];
                if (piece == Piece.Wall)
                    continue;
                str += Piece.String[piece];
            }
            return str;
        }
    }
}
