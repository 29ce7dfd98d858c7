/*
 * Routes game requests to the host platform. Each method tests flags that the static constructor
 * sets once. iPhone calls go to the private underscore-prefixed methods at the end of the class.
 * Android and web-player calls go to Global or, in the instance button handlers, to a serialized
 * web-view object through SendMessage. Other platforms, such as the editor, get a fixed value,
 * Global, or no action. Shared state is limited to lazily cached device checks and startState,
 * which OnDuel sets and CanLoadShogi reads and clears.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;


public class Native : MonoBehaviour {

    public const string bundleVersion = "2.5.4";    //リソースを再ダウンロードしなくても平気
    
    public const bool AU_SMART_PASS = false;
    public const bool EASY_PHONE = false;
    /// <summary>
    /// DispVersion shows this value after the text "version ".
    /// </summary>
    public const string appVersion = "2.5.4";         //Androidのバージョン

    //以下フラグ ---------------------------
    public const bool TEST_SERVER       = false;
    public const bool DEBUG             = false;
    public const bool DISP_DEBUG        = false;

	/// <summary>
	/// In the editor and in standalone builds all three are false, so those builds take the
	/// non-matching paths below.
	/// </summary>
	public static readonly bool onIPhone;
	public static readonly bool onAndroid;
    public static readonly bool onWebPlayer;

	/// <summary>
	/// Runs before any member of Native is first used. The flags must be assigned before
	/// SetGlobalsData, which reads onIPhone.
	/// </summary>
	static Native(){
        onIPhone = (Application.platform == RuntimePlatform.IPhonePlayer);
        onAndroid = (Application.platform == RuntimePlatform.Android);
        onWebPlayer = (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer);
		SetGlobalsData();
	}
	
	private static string HostAndPort;
    /// <summary>
    /// OnDuel sets this on every platform except Android and web player, and CanLoadShogi reads and
    /// clears it.
    /// </summary>
    private static bool startState = false;
    private static Dictionary<string, int> ds;
    private static Dictionary<string, int> dt;
    private static bool? _isArrowsTab=null;
    public static bool isArrowsTab
    {
        get{
            // The product-name lookup runs only on the first get. It stores true for a listed name
            // and false otherwise, and later gets return the stored value.
            if (!_isArrowsTab.HasValue){
                switch (WebMediator.GetProductName()){
                case "DOCOMOF05E":case "DOCOMOF-05E":
                case "fujitsuf12iru":case "FUJITSUFAR70B":
                    _isArrowsTab = true;
                    break;

                default:
                    _isArrowsTab = false;
                    break;
                }
            }
            return _isArrowsTab.Value;
        }
    }
    
    private static bool? _isArrowsTab13=null;
    public static bool isArrowsTab13
    {
        get{
            // Same one-time lookup as isArrowsTab, against a separate list of product names.
            if (!_isArrowsTab13.HasValue){
                switch (WebMediator.GetProductName()){
                case "DOCOMOF02F":case "DOCOMOF-02F":
                case "DOCOMOFJDEV010":
                    _isArrowsTab13 = true;
                    break;

                default:
                    _isArrowsTab13 = false;
                    break;
                }
            }
            return _isArrowsTab13.Value;
        }
    }
    
    /// <summary>
    /// On iPhone the fixed defaults first go to the native side. Then, on every platform, Global
    /// receives the ApiDomain and KansenURL values from PlayerPrefs (falling back to the same
    /// defaults) together with GetImagesURL.
    /// </summary>
    private static void SetGlobalsData(){
        string imagesUrl = GetImagesURL();
        if(Native.onIPhone){
            _SetGlobals("api.game.example", imagesUrl, "http://api.game.example:3003", "SHARED_SECRET_PLACEHOLDER");
        }
        Global.SetGlobals(PlayerPrefs.GetString("ApiDomain", "api.game.example"), imagesUrl, PlayerPrefs.GetString("KansenURL", "http://api.game.example:3003"), "SHARED_SECRET_PLACEHOLDER");
    }

    /// <summary>
    /// Calls to this method are removed at compile time unless the TestServer symbol is defined.
    /// </summary>
    [Conditional("TestServer")]
    public static void DispDebugMode(){
        
    }

	public static void OpenWindow(){
		if( onIPhone ){
			_OpenWindow();
		}
	}
    
	/// <summary>
	/// Android and web player ask Global. Elsewhere startState is returned and reset, so one OnDuel
	/// makes only the next call true: OnDuel, then true, then false.
	/// </summary>
	public static bool CanLoadShogi(){
        if (onAndroid || onWebPlayer){
            return Global.GetGameStartedStatus();
        }else{
            bool state = startState;
            startState = false;
            return state;
        }
	}

    // duel view is open. useful reconnecting.
    public static void SetDuelStart(bool state){
        // Every non-iPhone platform, the editor included, forwards the state to Global.
        if (!onIPhone) {
            Global.SetDuelStart(state);
        }
    }

    public static void News(string s) {
        if (onIPhone){
            _MessageBoardAddNews(s);
        }
        // Runs on every platform. When the string has changed, NewsData raises its update event,
        // which is what drives Competition.
        NewsData.UpdateNews(s);
    }

    public static void Products(string s) {
        if(onIPhone){
            _AddProducts(s);
        }
    }

    public static string GetAuSmartPassId(){
        if (onAndroid){
            // The state is refreshed before isValid is read, giving "1" or "0". Every non-Android
            // platform reports "0".
            AuSmartPass.SetSmartPassState();
            return (AuSmartPass.isValid ? "1" : "0");
        }else{
            return "0";
        }
    }


	public static string MyName(){
		// Practice mode replaces a null or empty name with "guest". Outside practice, a null name
		// stays null and an empty one is returned empty. Other names are lowercased, so "Taro"
		// gives "taro".
		if (PracticeSetting.PracticeMode) {
			string name;
			if( onIPhone ){
				name = _GetName();
			}else {
                name = Global.GetName();
            }

			if (string.IsNullOrEmpty (name)){
                return "guest";
			}
			return name.ToLower ();
		}
		if( onIPhone ){
			string name = _GetName();
			if( name == null ){ return null; }
			return name.ToLower();
		}
        string name2 = Global.GetName();
        if( name2 == null ){ return null; }
        return name2.ToLower();
	}
	
	public static string MyToken(){
		if( onIPhone ){
			return _GetToken();
		} else {
            return Global.GetToken();
        }
	}
	
	public static string MyUdid(){
		if( onIPhone ){
			return _GetUDID();
		} else if (onAndroid) {
            return Global.GetUdid();
        } else if (onWebPlayer) {
            // These branches need operatingSystem to have at least three characters. For example,
            // "Windows 7" gives "win", so an unlisted platform returns "otwin" plus
            // GetHashedUdid(), which is "otwinmobile".
            return "webp" + SystemInfo.operatingSystem.Substring(0, 3).Replace(" ", string.Empty).ToLower() + Utility.GetHashedUdid();
        } else {
            return "ot" + SystemInfo.operatingSystem.Substring(0, 3).Replace(" ", string.Empty).ToLower() + Utility.GetHashedUdid();
        }
	}
    /// <summary>
    /// Built on the first MyTerminal call and returned unchanged afterwards. An Android phone with
    /// product name P gives "Andr_P"; an Android tablet gives "ATab_P".
    /// </summary>
    static string terminalName=null;
    public static string MyTerminal(){
        return terminalName ?? (terminalName = (onIPhone? (IsTablet()? "iTab" : "iPho") : (
                                onAndroid? (IsTablet()? "ATab_" + WebMediator.GetProductName() : "Andr_"+WebMediator.GetProductName()) : (
                                onWebPlayer? "WebP_" +WebMediator.GetProductName() : "othe"+WebMediator.GetProductName())
                            )));
    }

    public static string MyPlatform() {
        
        return onIPhone ? (IsTablet() ? "iphone_tab" : "iphone_mobile") : (
            onAndroid ? (IsTablet() ? "android_tab" : "android_mobile") : (
            onWebPlayer ? ("webplayer_" + WebMediator.GetProductName()) : ("pc_" +WebMediator.GetProductName()))
        );

    }

    public static void SetClock(int t0, int t1, int t0visible, int t1visible, int t0Type, int t1Type) {
        Global.SetClock(t0, t1, t0visible, t1visible, t0Type, t1Type);
    }
    
	/// <summary>
	/// Platforms that are neither iPhone, Android nor web player show nothing.
	/// </summary>
	public static void Alert(string title, string message, string cancelButtonTitle, string otherButtonTitle){
        if (onIPhone) {
            __showAlertDialog(title, message, cancelButtonTitle, otherButtonTitle);
        } else if (onAndroid || onWebPlayer){
            Global.ShowAlertDialog(title, message, cancelButtonTitle, otherButtonTitle);
        }
    }

	
	public static void Alert(string title, string message){
        Alert(title, message, "OK", string.Empty);
    }

    public static void Confirm(string title, string message){
        Alert(title, message, "キャンセル", "OK");
    }

    public static void ShowResignAlertDialog() {
        Confirm("投了確認", "投了しますか");
    }

    public static void ShowKishiAlertDialog() {
        Confirm("棋神降臨を使用しますか？", "5手自動で指されます");
    }

    public static void ShowGameFinished() {
        Alert("将棋ウォーズ", "再接続中に対局が終了しました。対局結果はマイページからご確認ください。");
    }

	/// <summary>
	/// Platforms outside iPhone, Android and web player get a fixed 1.
	/// </summary>
	public static int GetStatus(){
        if (onIPhone){
			return _getStatus();
        } else if (onAndroid || onWebPlayer) {
            return Global.GetStatus();
        } else {
            return 1;
        }
	}

    public static void SetGameInfo(string xml){
        if (onIPhone){
            // The iPhone side receives 0 when Setting.GetGameModeName() is empty and 1 otherwise.
            // Global gets the XML on every platform.
            _SetGameInfo(Setting.GetGameModeName() == string.Empty ? 0 : 1, xml);
        }
        Global.SetGameInfo(xml);
    }

    /// <summary>
    /// These four getters read PlayerPrefs, so stored values override the built-in defaults, which
    /// apply only when the key is absent.
    /// </summary>
    public static string GetGoldenHost() {
        return PlayerPrefs.GetString("GoldenHost", "match.game.example");
    }

    public static int GetGoldenPort() {
        return PlayerPrefs.GetInt("GoldenPort", 3001);
    }

    public static string GetSoundURL() {
        return PlayerPrefs.GetString("SoundURL", "http://sound.game.example");
    }

    public static string GetImagesURL() {
        return PlayerPrefs.GetString("ImagesURL", "http://images.game.example");
    }

    public static void ShowGameResultInfo(){
        if(PracticeSetting.PracticeMode){
            return;
        }
        if (onIPhone){
            _ShowGameResultInfo();
        } else if (onAndroid || onWebPlayer) {
            Global.ShowGameResultInfo();
        }
    }

    /// <summary>
    /// Only the iPhone call uses the game id.
    /// </summary>
    public static void SetGameResultInfo(string id, string info){
        if(onIPhone){
            _SetGameResultInfo(id, info);
        } else {
            Global.SetGameResultInfo(info);
        }
    }

    public static void ShowGameInfo(bool isOpening){
        // Skipped in practice mode. The log counter is incremented before the text is built, and
        // the text reaches the user only through Alert.
        if (PracticeSetting.PracticeMode) { return;}
        Log.IncData(Log.Name.ShowGameInfoCount);

        GameInfo.PlayerInfo playerInfo = Global.gameInfo.GetEnemyInfo();
        string infoText = string.Empty;
        int totalGame;
        // The move number is the current ply plus one, so ply 0 shows move 1. A playerTeban of 0
        // picks the first-player label.
        infoText = infoText + "あなたが" + ((Global.gameInfo.playerTeban == 0) ? "先手" : "後手") + " " + (GlobalManager.GetPly()+1) + "手目\n";
        infoText += "\n";
        infoText = infoText + "名前:" + playerInfo.name + "\n";
        infoText = infoText + "段位:" + Utility.StringFromDan(playerInfo.dan) + "\n";
        totalGame = playerInfo.win + playerInfo.loss;
        // The win rate appears only when the opponent has played games, which avoids dividing by
        // zero. For example, 7 wins and 3 losses give 0.700(7-3).
        if (totalGame != 0) {
            infoText = infoText + "勝率:" + (1.0f * playerInfo.win / totalGame).ToString("0.000");
            infoText = infoText + "(" + playerInfo.win + "-" + playerInfo.loss + ")\n";
        }
        if (playerInfo.favSenpou != null)
        {
            infoText = infoText + "得意戦法:" + playerInfo.favSenpou;
        }
        Alert("相手情報", infoText);
    }

    public static void HideGameInfo(){
        if (PracticeSetting.PracticeMode) { return; }
        if (onIPhone) {
            _HideGameInfo();
        } else if (onAndroid || onWebPlayer) {
            Global.HideWebView();
        }
    }

    public static void ShowPlayerInfo() {
        Global.ShowPlayerInfo();
    }

    public static void TooManyAlert(){
        if (onIPhone){
            _overLimitAlert();
        }else if (onAndroid || onWebPlayer){
            Confirm("対局制限", "一日の対局制限を超えました。ストアに行き、対局数制限を解除しますか？");
        }
    }

    public static void GodResign() {
        Alert("将棋ウォーズ", "状況が厳しいため、棋神が手を指せません。なおポイントは消費されません。");
    }
    
    public static void GodIsBusy() {
        Alert("将棋ウォーズ", "棋神多忙につき使用不可。ポイントは返還します。");
    }
    
    public static void Maintenance() {
        Alert("将棋ウォーズ", "申し訳ございません。ただいまメンテナンス中です。");
    }
    
    public static void GoStore() {
        Alert("将棋ウォーズ", "新しいバージョンをインストールしてください。");
    }
    public static void NetworkError() {    
        Alert("通信不調？", "再接続を試みます");
    }
    
    public static void Revenge() {
        Confirm("将棋ウォーズ", "もう一度闘いますか？");
    }

    public static void ShowLoginWindow() {
        if (Native.onIPhone) {
            _ShowLogin();
        } else {
            // Outside iPhone, a login request goes to Global.CookieFailed instead of a login
            // window.
            Global.CookieFailed();
        }
    }

    public void OnPractice() {
        Log.IncData(Log.Name.PressPracticeButton);
        Application.LoadLevel("PracticeSetting");
    }

    /// <summary>
    /// The button handlers are instance methods because the Android and web-player route uses the
    /// serialized androidWebViewObject. Each first increments its own log counter; on other
    /// platforms this handler does nothing more.
    /// </summary>
    public void OnMyPage() {
        Log.IncData(Log.Name.PressMypageButton);
        if (onIPhone) {
            _ShowMyPage();
        }else if (onAndroid || onWebPlayer){
            androidWebViewObject.SendMessage("OnMyPage");
        }
    }

    public void OnKansen() {
        Log.IncData(Log.Name.PressKansenButton);
        if (onIPhone) {
            _OnWatchGame();
        }else if (onAndroid || onWebPlayer){
            androidWebViewObject.SendMessage("OnKansen");
        }
    }

    public void OnSearch() {
        Log.IncData(Log.Name.PressSearchButton);
        if (onIPhone) {
            _ShowSearchPage();
        }else if (onAndroid || onWebPlayer){
            androidWebViewObject.SendMessage("OnSearch");
        }
    }

    public void OnMoney() {
        Log.IncData(Log.Name.PressMoneyButton);
        if (onIPhone) {
            _ShowPurchasePage();
        }else if (onAndroid || onWebPlayer){
            androidWebViewObject.SendMessage("OnMoney");
        }
    }

    public void OnSet() {
        Log.IncData(Log.Name.PressSetButton);
        if (onIPhone) {
            _ShowSettingPage();
        }else if (onAndroid || onWebPlayer){
            androidWebViewObject.SendMessage("OnSet");
        }
    }

    public void OnDuel() {
        Log.IncData(Log.Name.PressDuelButton);
        if (onIPhone) {
            // Android and web player leave startState untouched, since CanLoadShogi asks Global
            // there.
            startState = true;
        }else if (onAndroid || onWebPlayer){
            androidWebViewObject.SendMessage("OnDuel");
        } else {
            startState = true;
        }
    }

    private static bool? isTablet = null;
    public static bool IsTablet() {
        // Decided once and cached. Mobile devices compare the screen diagonal in inches with 6:
        // 1080x1920 at 480 dpi is 2.25 by 4 inches (about 4.6), a phone; 1600x2560 at 320 dpi is
        // about 9.4, a tablet. A dpi of 0 or less counts as a phone and avoids dividing by it.
        if (isTablet == null) {
            if (onAndroid || onIPhone) {
                if (Screen.dpi <= 0) {
                    isTablet = false;
                } else {
                    float wInch = Screen.width / Screen.dpi;
                    float hInch = Screen.height / Screen.dpi;
                    double length = System.Math.Sqrt((wInch * wInch) + (hInch * hInch));
                    isTablet = (length >= 6);
                }
            } else { 
                isTablet = true;
            }
        }
        return (bool)isTablet;
    }

    public static bool IsPC()
    {
        if (onAndroid || onIPhone){ 
            return false; 
        }
        return true;
    }
    
    public void ViewRanking() {
        if (onIPhone) {
            // rankingUrl is null until Competition has handled a convention name.
            _OpenPage(Competition.rankingUrl);
        } else if (onAndroid || onWebPlayer){
            androidWebViewObject.SendMessage("OnConventionRanking");
        }
    }

    public static void ShowEscapeDialog(bool show) {
        //not used...
    }

    /// <summary>
    /// Must be assigned in the Inspector for the Android and web-player branches of the button
    /// handlers and ViewRanking.
    /// </summary>
    [SerializeField]
    GameObject androidWebViewObject;

    /*
     * ios apis
     */
    private static void _overLimitAlert(){

    }

    private static void _showAlertDialog(int i)
    {

    }

    private static int _getStatus(){
        return 0;
    }
    
    private static void _OpenWindow(){
    }
    
    private static void _CloseWindow(){
    }

    private static int _getGameStartedStatus(){
        return 0;
    }

    private static void _MessageBoardAddNews(string json_str){
    }


    /// <summary>
    /// With this empty result, MyName on iPhone gives "guest" in practice mode and an empty string
    /// otherwise.
    /// </summary>
    private static string _GetName(){
        return string.Empty;
    }
    
    private static string _GetToken(){
        return string.Empty;
    }

    private static void _SetGameInfo(int gtype, string game_info){
    }

    private static void _ShowGameInfo(int isOpening){
    }

    private static void _HideGameInfo(){
    }

    private static string _GetGoldenHostAndPort(){
        return "huge";
    }
    
    private static string _GetUDID(){
        return "huga";
    }

    private static void _SetGameResultInfo(string game_id, string result_info){
    }

    private static void _ShowGameResultInfo() {
    }

    private static void _HideGameResultInfo() {
    }

    private static void __showAlertDialog(string title, string message, string cancelButtonTitle, string otherButtonTitle) {
    }

    private static void _ShowLogin() {
    }

    private static void _AddProducts(string products_str) {
    }

    private static void _SetGlobals(string api_domain, string images_url, string kansen_url, string shared_secret) {
    }

    private static void _ShowMyPage() {
    }

    private static void _ShowSearchPage() {
    }

    private static void _ShowPurchasePage() {
    }

    private static void _ShowSettingPage() {
    }

    private static void _OnWatchGame() {
    }
    private static void _OpenPage(string url){
    }
}
