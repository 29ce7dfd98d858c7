/*
 * A debug helper for sounds. OnGUI shows three buttons that play the easy, normal and hard lose
 * voices. When Click is called, a right-button release cycles debugMode. A left-button release
 * picks an event name from eventlist by the current mode and passes it to MyWWW.MoveEffect.
 */
using UnityEngine;

public class SoundDebug : MonoBehaviour
{
	/// <summary>
	/// Max is the number of modes and the modulus used in Click.
	/// </summary>
	private enum Mode
	{
		All = 0,
		Kakoi,
		Tesuji,
		Senpou,
		Special,
		AddOne,
		Max,
	}

	static private Mode debugMode = Mode.AddOne;

	/// <summary>
	/// Running position for AddOne mode, shared by all calls.
	/// </summary>
	static int	number	= 0;

	/// <summary>
	/// Holds 138 names in four sections of 32, 22, 78 and 6. Click hard-codes the section bounds,
	/// so inserting or removing a name shifts the range each mode draws from.
	/// </summary>
	public static string[] eventlist = new string[] {
		// 囲い
		"kakoi_Y_KIN",
		"kakoi_Y_GIN",
		"kakoi_Y_KATA",
		"kakoi_Y_SOU",
		"kakoi_Y_ANAGUMA",
		"kakoi_Y_KIKUSUI",
		"kakoi_Y_GINDATI",
		"kakoi_Y_HISHI",
		"kakoi_Y_BONANZA",
		"kakoi_LM_YONMAI",
		"kakoi_LM_TENSYUKAKU",
		"kakoi_O1_IBIANA",
		"kakoi_O1_FUNA",
		"kakoi_O1_GANGI",
		"kakoi_O1_HAKOIRI",
		"kakoi_O1_MILLENNIUM",
		"kakoi_M_MINO",
		"kakoi_M_TAKA",
		"kakoi_M_GINKAN",
		"kakoi_M_GIN",
		"kakoi_M_DIAMOND",
		"kakoi_M_KIMURA",
		"kakoi_M_KATA",
		"kakoi_M_CHONMAGE",
		"kakoi_M_BOUZU",
		"kakoi_O2_FURIANA",
		"kakoi_O2_BIG4",
		"kakoi_O2_MIGIYAGURA",
		"kakoi_O2_KINMUSOU",
		"kakoi_O3_AHIRU",
		"kakoi_O3_KANI",
		"kakoi_O3_ICHIGO",
		// 手筋
		"tesuji_tataki",
		"tesuji_tare",
		"tesuji_renda",
		"tesuji_soko",
		"tesuji_tukisute",
		"tesuji_narisute",
		"tesuji_tuki",
		"tesuji_tugi",
		"tesuji_awase",
		"tesuji_syouten",
		"tesuji_chuuai",
		"tesuji_kasane",
		"tesuji_ryotori",
		"tesuji_futou",
		"tesuji_tugikei",
		"tesuji_narazu",
		"tesuji_keitou",
		"tesuji_wariuchi",
		"tesuji_haragin",
		"tesuji_oute",
		"tesuji_juuji",
		"tesuji_gyoku",

		// 戦法
		"senpou_37gin",
		"senpou_waki_sys",
		"senpou_yagura_bougin",
		"senpou_morishita",
		"senpou_suzume",
		"senpou_yonenaga_yagura",
		"senpou_kanikani",
		"senpou_nakahara_yagura",
		"senpou_akutsu_yagura",
		"senpou_yagura_naka",
		"senpou_migi4",
		"senpou_genshi_bougin",
		"senpou_migi_gyoku",
		"senpou_kamaitati",
		"senpou_kakugawari",
		"senpou_koshikake_kaku",
		"senpou_bougin_kaku",
		"senpou_hayakuri",
		"senpou_sujitigai",
		"senpou_kimura",
		"senpou_tateishi_kaku",
		"senpou_direct_mukai",
		"senpou_legspe_kaku",
		"senpou_aigakari",
		"senpou_aigakari_bougin",
		"senpou_tsukada",
		"senpou_nakahara_aigakari",
		"senpou_nakahara_hisya",
		"senpou_koshikake_ai",
		"senpou_kusarigama",
		"senpou_85hi",
		"senpou_yokofu",
		"senpou_33kaku_air",
		"senpou_33kei",
		"senpou_23fu",
		"senpou_45kaku",
		"senpou_ai_yokofu",
		"senpou_gokigen",
		"senpou_tunogin",
		"senpou_hirame",
		"senpou_kazaguruma",
		"senpou_hidechan",
		"senpou_genshi_nakabisya",
		"senpou_kato_sode",
		"senpou_57kin",
		"senpou_cho_kyu_sen",
		"senpou_cho_soku",
		"senpou_shiken",
		"senpou_fujii",
		"senpou_tateishi_shiken",
		"senpou_legspe_shiken",
		"senpou_sanken",
		"senpou_ishida",
		"senpou_haya_ishida",
		"senpou_masuda",
		"senpou_onigoroshi",
		"senpou_32hi",
		"senpou_nakata_xp",
		"senpou_manabe",
		"senpou_mukai",
		"senpou_merican",
		"senpou_tukutuku",
		"senpou_ponpon",
		"senpou_youdou",
		"senpou_5suji",
		"senpou_gyokutou",
		"senpou_tikatetu",
		"senpou_iijima",
		"senpou_maruyama",
		"senpou_46gin_hidari",
		"senpou_45fu",
		"senpou_saginomiya",
		"senpou_bougin_sonota",
		"senpou_46gin_migi",
		"senpou_hidari_mino",
		"senpou_migi4_kyu",
		"senpou_torizashi",
		"senpou_boukin",

		// 対局変化
		"special_habu",
		"special_kousoku",
		"special_ukeshi",
		"special_teppan",
		"special_timitsu",
		"special_komatori",
	};



	void Start () {
	}
	
	void Update () {
	}

	void OnGUI()
	{
		if(GUI.Button(new Rect(50, 50, 100, 100), "easy_lose"))
		{
			Voice.Play(Voice.List.Lose_Easy);
		}
		if(GUI.Button(new Rect(200, 50, 100, 100), "normal_lose"))
		{
			Voice.Play(Voice.List.Lose_Normal);
		}
		if(GUI.Button(new Rect(350, 50, 100, 100), "hard_lose"))
		{
			Voice.Play(Voice.List.Lose_Hard);
		}
	}

	public static void Click()
	{
		if(Input.GetMouseButtonUp(1))
		{
			// From AddOne (5), the next mode is (5 + 1) % 6 = 0, which is All.
			debugMode = (Mode)(((int)debugMode + 1) % (int)Mode.Max);
		}

		if(Input.GetMouseButtonUp(0))
		{
			int			index;
			switch(debugMode)
			{
			case Mode.All:
				// Random.Range with int arguments excludes the upper bound, so this covers every
				// index from 0 to 137.
				index = Random.Range(0, eventlist.Length);
				break;
			case Mode.Kakoi:
				// These fixed ranges match the section sizes in eventlist: 32 kakoi, 22 tesuji, 78
				// senpou, then special from 132 to the end.
				index = Random.Range(0, 32);
				break;
			case Mode.Tesuji:
				index = Random.Range(32, 54);
				break;
			case Mode.Senpou:
				index = Random.Range(54, 132);
				break;
			case Mode.Special:
				// Covers the six special entries, indices 132 to 137.
				index = Random.Range(132, eventlist.Length);
				break;
			// The 140th click in this mode has number 139 and selects index 139 % 138 = 1.
			case Mode.AddOne:
			default:
				// Counts up through the list and starts again after its end.
				index = number++ % eventlist.Length;
				break;
			}

			string eventName = eventlist[index];
			MyWWW.MoveEffect(eventName);
		}
	}
}
