/*
 * Searches a shogi position by negamax alpha-beta: Full handles the main plies and hands off to
 * Quiet when depth runs out, and both use MateNPly to find short forced mates. The Board is
 * changed in place by Do and restored by UnDo around every recursive call. Each level appends its
 * best line to the PV list its caller passed in. NodeCount, AlphaUpData and the stopwatch
 * accumulate across all calls, and ABORT is read after each child search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PonanzaQuartette.Search
{
	// 探索部
	public class Searcher
	{
		public Searcher()
		{
		}
		/// <summary>
		/// NodeOPP negates the node type for each child, so PV (0) stays PV while CUT (-1) and ALL
		/// (1) swap.
		/// </summary>
		public const int PVNode = 0;
		public const int CUTNode = -1;
		public const int ALLNode = 1;
		const int fullDepthMoves = 15;
		
		// 探索時に使用して持ち回るもの
		public long NodeCount { get; private set; }
		/// <summary>
		/// 非遅延がするために脱出するフラグ
		/// </summary>
		public Boolean ABORT = false;
		private System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
		
		private int[] AlphaUpData = new int[600];
		public int Full(Board pos, int alpha, int beta, int depth, int height, int nodeType, List<Move> PV, bool doneNull)
		{
			// Clamps the window to the scores reachable from this height: no result can be worse
			// than being mated here or better than mating on the next ply. An empty window returns
			// at once.
			alpha = Math.Max(Value.MateValue(height), alpha);
			beta = Math.Min(-1 * Value.MateValue(height + 1), beta);
			if(alpha >= beta)return alpha;
			int reward;
			if(height != 0 && pos.DetectRepetition(height, out reward))return reward;
			// Value.EVALINF is also the mate threshold used in FutilityPruning.
			if(height != 0 && !doneNull && pos.DetectNullMove())return Value.EVALINF - height;
			
			if(depth <= 0)return this.Quiet(pos, alpha, beta, 0, height, nodeType, PV);
			
			this.NodeCount++;
			
			Boolean isCheck = pos.InCheck();
			int originalAlpha = alpha;
			int alphaValue = isCheck ? Value.NONE : Evaluator.Eval(pos);
			int newHeight = height + 1;

			//きれいにする。次は1手読む 
			Move m;
			// A mate in one found by MateNPly is returned as a win at the next ply, with that move
			// as the PV.
			if(!isCheck && (m = this.MateNPly(pos, 1)) != null)
			{
				PV.Add(m);
				return -Value.MateValue(height + 1);
			}
			
			// Null move: passes the turn and searches three plies shallower with a one-point
			// window at beta, cutting the node if the score still reaches beta. It is skipped in
			// check, at PV nodes and anywhere under an earlier null move, since doneNull passes to
			// children unchanged.
			if(!doneNull && !isCheck && alphaValue >= beta && nodeType != Searcher.PVNode)
			{
				pos.Do(null);
				int nullVal = -this.Full(pos, -beta, (-beta) + 1, depth - 3, newHeight, Searcher.CUTNode, new List<Move>(), true);
				pos.UnDo(null);
				if(nullVal >= beta)
					return nullVal;
			}
			
			
			
			
			int cmCnt = 0;
			int bestVal = Value.NONE;
			List<Move> bestPV = new List<Move>();
			
			foreach(Move move in new MoveGenerator(pos).AllLegalMoves())
			{
				cmCnt++;
				Boolean isCheckMove = pos.IsCheckMove(move);
				Boolean isTacticalMove = isCheckMove || move.IsCapture() || move.IsPromote();
				int newDep = depth - 1;
				int currentValue = Value.NONE;
				List<Move> currentPV = null;

#region futility
				// With standPat 100, alpha 500 and one ply left, 100 + 350 = 450 stays at or below
				// alpha, so a quiet move is skipped outside PV nodes.
				if(this.FutilityPruning(nodeType, bestVal, isTacticalMove, isCheck, newDep, alphaValue, alpha)){
					continue;
				}
#endregion
				pos.Do(move);

				if(cmCnt == 1){
					currentValue = -this.Full(pos, -beta, -alpha, newDep, newHeight,
											  this.NodeOPP(nodeType), currentPV = new List<Move>() {move}
											  , doneNull);
				}
				else
				{
					// Quiet moves after the fifteenth get a zero-window probe one ply shallower.
					// Other moves get alpha + 1, so the next test always runs the full-depth
					// probe.
					if(cmCnt > Searcher.fullDepthMoves && !isCheck && !isTacticalMove)
					{
						currentValue = -this.Full(pos, -(alpha + 1), -alpha, newDep - 1, newHeight,
											Searcher.CUTNode, currentPV = new List<Move>() {move}
											  , doneNull);
					}
					else currentValue = alpha + 1;
					if(currentValue > alpha)
					{
						currentValue = -this.Full(pos, -(alpha+1), -alpha, newDep, newHeight,
												  Searcher.CUTNode, currentPV = new List<Move>() {move}
												  , doneNull);
						if(currentValue > alpha)
						{
							currentValue = -this.Full(pos, -beta, -alpha, newDep, newHeight,
													  this.NodeOPP(nodeType), currentPV = new List<Move>() {move}
													  , doneNull);
						}
					}
				}
				
				pos.UnDo(move);
				
				if(this.ABORT)
				{
					// ここに来るのは時間切れの時。
					// この時の返り値は使わない。このノードは無視される。
					PV.AddRange(bestPV);
					return bestVal;
				}
				
				// 評価値を発見
				if(currentValue > bestVal)
				{
					bestVal = currentValue;
					bestPV = currentPV;
					if(currentValue > alpha)
					{
						// 少し良い手を見つけたぞ
						
						MoveGenerator.GoodMoveEntry(pos, move, depth);
						this.AlphaUpData[cmCnt]++;
						alpha = currentValue;
						if(currentValue >= beta)
						{
							// より良い手を見つけやがった！
							
							break;
						}
					}
				}
				// After its first move, a CUT node that has not cut off is treated as ALL for the
				// rest of the loop.
				if(nodeType == Searcher.CUTNode)
					nodeType = Searcher.ALLNode;
			}
			if(bestVal == Value.NONE)
			{
				// If bestVal is still NONE, no move produced a score and the side to move is
				// mated. After a pawn drop the sign flips, so the mate counts against the dropper,
				// as the shogi ban on pawn-drop mate requires.
				if(pos.PreMoveIsDropPawn()) return -1 * Value.MateValue(height);
				return Value.MateValue(height);
			}
			PV.AddRange(bestPV);
			return bestVal;
		}
		
		
		public double Mpn()
		{
			double weightedSum = 0;
			for(int i = 0; i < AlphaUpData.Length; i++)
			{
				weightedSum += AlphaUpData[i] * i;
			}
			// Gives the mean move number at which alpha rose: counts of 3 at move 1 and 1 at move
			// 2 give (3 + 2) / (4 + 1) = 1.0. The +1 avoids division by zero.
			return weightedSum / (AlphaUpData.Sum() + 1);
		}
		
		public long NPS()
		{
			
			// 50000 nodes in 999 ms gives 50000 × 1000 / 1000 = 50000, and the +1 guards against
			// zero elapsed time.
			return NodeCount * 1000L / (stopwatch.ElapsedMilliseconds + 1);
		}
		
		int Quiet(Board pos, int alpha, int beta, int depth, int height, int nodeType, List<Move> pv)
		{
			NodeCount++;
			
			alpha = Math.Max(Value.MateValue(height), alpha);
			beta = Math.Min(-1 * Value.MateValue(height + 1), beta);
			if(alpha >= beta)return alpha;
			
			Boolean isCheck = pos.InCheck();
			int standPat = isCheck ? Value.NONE : Evaluator.Eval(pos);
			int bestVal = standPat;
			
			// Stand pat: out of check the side may decline to capture, so a static score already
			// at beta cuts off.
			if(!isCheck && standPat >= beta)return standPat;
			
			if(!isCheck && depth <= -6)return standPat;
			
			if(isCheck)depth++;
			
			Move m;
			if(nodeType == Searcher.PVNode && !isCheck && (m = this.MateNPly(pos, 3)) != null)
			{
				pv.Add(m);
				return -Value.MateValue(height + 1);
			}
			if(!isCheck && (m = this.MateNPly(pos, 1)) != null)
			{
				pv.Add(m);
				return -Value.MateValue(height + 1);
			}
			
			List<Move> bestPV = new List<Move>();
			int cnt = 0;
			foreach(Move move in new MoveGenerator(pos).Quiet(depth))
			{
				cnt++;
				// Only the first generated move is searched unless the best score so far is a mate
				// according to Value.IsMate.
				if(cnt >= 2 && !Value.IsMate(bestVal))
				{
					break;
				}
				var currentPV = new List<Move> {move};
				pos.Do(move);
				int value = -this.Quiet(pos, -beta, -alpha, depth - 1, height + 1, this.NodeOPP(nodeType), currentPV);
				pos.UnDo(move);
				//評価値を発見
				
				if(value > bestVal)
				{
					bestPV = currentPV;
					bestVal = value;
					
					//評価値は現状のα値を超えたか
					if(value > alpha)
					{
						this.AlphaUpData[cnt]++;	
						alpha = value;
						if(value >= beta)
						{
							break;
						}
					}
				}
			}
			if(bestVal == Value.NONE)
			{
				if(pos.PreMoveIsDropPawn()) return -1 * Value.MateValue(height);
				return Value.MateValue(height);
			}
			pv.AddRange(bestPV);
			return bestVal;
		}

		bool FutilityPruning(int nodeType, int bestVal, bool isTacticalMove, bool inCheck, int newDep, int standPat, int alpha)
		{
			return bestVal >= -Value.EVALINF && //詰みを逃しや無いか確認
				!isTacticalMove &&                    //取る手か確認
				!inCheck &&                           //王手か確認
				standPat + 350 * newDep <= alpha &&
				nodeType != Searcher.PVNode; //よさげな手一発あれば逆転できるか確認
		}

		#region 詰み探索

		Move MateNPly(Board pos, int depth)
		{
			if(depth < 0)return null;
			// Odd depths are the attacker's turn and try checking moves, while even depths try
			// Quiet(0) replies. A move is returned as soon as the deeper call finds nothing. At
			// depth 0 any reply counts as an escape, so depth 1 returns a check that leaves no
			// generated reply.
			bool attacking = depth % 2 == 1;
			foreach(Move move in attacking 
				? new MoveGenerator(pos).CheckMove(depth)
				: new MoveGenerator(pos).Quiet(0))
			{
				pos.Do(move);
				bool unanswered = MateNPly(pos, depth - 1) == null;
				pos.UnDo(move);
				if(unanswered)return move;
			}
			
			return null;
		}

		#endregion

		// 探索Full向け
		int NodeOPP(int nodeType)
		{
			return -1 * nodeType;
		}
	}

}
