/*
 * Encodes shogi pieces as small integers and supplies per-piece tables for move generation and
 * display. Values 1 to 8 give the kind, PromoteBit marks promotion and WhiteBit marks the second
 * player, so each code also serves as an index into Inc and String. Helpers strip or test the
 * color bit and tell which directions a piece may repeat.
 */
using System;

namespace PonanzaQuartette
{
	public static class Piece {
		public const Int32 Empty = 0;

		public const Int32 Wall = 0x20;	// ◎


		public const Int32 PromoteBit = 0x8;
		public const Int32 WhiteBit = 0x10;

		/// <summary>
		/// Black codes run from 1 to 15, and white adds 16, so the white pawn is 17 and the white
		/// dragon is 31.
		/// </summary>
		public const Int32 BP  = 1;
		public const Int32 WP  = BP | WhiteBit;
		public const Int32 BL  = 2;
		public const Int32 WL  = BL | WhiteBit;
		public const Int32 BN  = 3;
		public const Int32 WN  = BN | WhiteBit;
		public const Int32 BS  = 4;
		public const Int32 WS  = BS | WhiteBit;
		public const Int32 BG  = 5;
		public const Int32 WG  = BG | WhiteBit;
		public const Int32 BB  = 6;
		public const Int32 WB  = BB | WhiteBit;
		public const Int32 BR  = 7;
		public const Int32 WR  = BR | WhiteBit;
		public const Int32 BK  = 8;
		public const Int32 WK  = BK | WhiteBit;
		public const Int32 BPP = BP | PromoteBit;
		public const Int32 WPP = WP | PromoteBit;
		public const Int32 BPL = BL | PromoteBit;
		public const Int32 WPL = WL | PromoteBit;
		public const Int32 BPN = BN | PromoteBit;
		public const Int32 WPN = WN | PromoteBit;
		public const Int32 BPS = BS | PromoteBit;
		public const Int32 WPS = WS | PromoteBit;
		public const Int32 BHO = BB | PromoteBit;
		public const Int32 WHO = WB | PromoteBit;
		public const Int32 BDR = BR | PromoteBit;	
		public const Int32 WDR = WR | PromoteBit;
		
		/// <summary>
		/// Indexed by piece code, each row lists board-index steps: ±1 sideways, ±17 one row, ±16
		/// and ±18 diagonal, so the knight's -35 is 2 × -17 - 1. Unused codes such as 13 hold null.
		/// White rows are black's steps negated.
		/// </summary>
		public static readonly Int32[][] Inc = new[] {	//Move an increment
			null,
			
			new [] { -17				},	//BP
			new [] { -17				},	//BL
			new [] { -35,  -33			},	//BN
			new [] { -18, -17, -16,    16,    18	},	//BS
			new [] { -18, -17, -16,  -1,  1,  17	},	//BG
			new [] { -18, -16,     16,    18	},	//BB
			new [] { -17,  -1,   1,    17		},	//BR
			new [] { -18, -17, -16,  -1,  1, 16, 17, 18	},	//BK

			new [] { -18, -17, -16,  -1,  1,  17	},	//BPP
			new [] { -18, -17, -16,  -1,  1,  17	},	//BPL
			new [] { -18, -17, -16,  -1,  1,  17	},	//BPN
			new [] { -18, -17, -16,  -1,  1,  17	},	//BPS
			null,	//BPG
			new [] { -18, -17, -16,  -1,  1, 16, 17, 18	},	//BHO
			new [] { -18, -17, -16,  -1,  1, 16, 17, 18	},	//BDR
			null,

			new [] {  17				},	//WP
			new [] {  17				},	//WL
			new [] {  35,  33			},	//WN
			new [] {  18, 17, 16,   -16,   -18	},	//WS
			new [] {  18, 17, 16,   1,  -1, -17	},	//WG
			new [] {  18,     16,  -16, -18	},	//WB
			new [] {  17,   1, -1,    -17		},	//WR
			new [] {  18, 17, 16,   1, -1, -16,-17, -18	},	//WK
			
			
			new [] {  18, 17, 16,    1, -1, -17	},	//WPP
			new [] {  18, 17, 16,    1, -1, -17	},	//WPL
			new [] {  18, 17, 16,    1, -1, -17	},	//WPN
			new [] {  18, 17, 16,    1, -1, -17	},	//WPS
			null,	//WPG
			new [] {  18, 17, 16,  1, -1, -16,-17, -18	},	//WHO
			new [] {  18, 17, 16,  1, -1, -16,-17, -18	},	//WDR
			
		};

		/// <summary>
		/// Labels are indexed the same way, uppercase for black and lowercase for white. Index 0
		/// labels an empty cell, and unused codes give null.
		/// </summary>
		public static readonly string[] String = new[] {
			"□"
			, "FU"
			, "KY"
			, "KE"
			, "GI"
			, "KI"
			, "KA"
			, "HI"
			, "OU"
			, "TO"
			, "NY"
			, "NK"
			, "NG"
			, null
			, "UM"
			, "RY"
			, null
			, "fu"
			, "ky"
			, "ke"
			, "gi"
			, "ki"
			, "ka"
			, "hi"
			, "ou"
			, "to"
			, "ny"
			, "nk"
			, "ng"
			, null
			, "um"
			, "ry"
			, null
		};
		
		/// <summary>
		/// Pawn, King and PawnInc are indexed by the ColorIs result, 0 for black and 1 for white.
		/// </summary>
		public static readonly Int32[] Pawn = {
			Piece.BP,   Piece.WP
		};
		
		public static readonly Int32[] King = {
			Piece.BK,   Piece.WK
		};
		
		public static readonly Int32[] PawnInc = {
			-17,
			17
		};
		
		
		public static Int32 Abs( Int32 piece ) {
			// Clears only the color bit, so WPP (25) becomes BPP (9), and black codes pass through
			// unchanged.
			return piece & ~WhiteBit;
		}
		
		
		public static Int32 ColorIs( Int32 piece ) {
			// Any code outside 1 to 15, Empty and Wall included, yields 1.
			return ColorIsBlack( piece ) ? 0 : 1;
		}
		
		public static Boolean ColorIsBlack( Int32 piece ) {
			return BP <= piece  &&  piece <= BDR;
		}
		
		public static Boolean ColorIsWhite( Int32 piece ) {
			return WP <= piece  &&  piece <= WDR;
		}
		
		/// <summary>
		/// Tells whether the piece keeps sliding along inc. A promoted bishop or rook slides only
		/// on its original lines, so IsSlider(BHO, -17) is false even though -17 is in BHO's Inc
		/// row. Unlisted pieces give false.
		/// </summary>
		public static bool IsSlider( int piece, int inc ) {
			switch ( piece ) {
			case Piece.BL:
				return ( inc == -17 );
			case Piece.WL:
				return ( inc == 17 );
			case Piece.BB:
			case Piece.WB:
			case Piece.BHO:
			case Piece.WHO:
				return ( inc == -18 || inc == -16 || inc == 16 || inc == 18);
			case Piece.BR:
			case Piece.WR:
			case Piece.BDR:
			case Piece.WDR:
				return ( inc == -17 || inc == 17 || inc == -1 || inc == 1);
			}
			return false;
		}
	}
}
