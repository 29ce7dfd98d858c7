/*
 * Collects unrelated static helpers used across the game: texture and mesh setup, garbage
 * collection, mouse raycasts, screen-position conversion, time values, hashing and byte
 * formatting, and rank text. Most keep no state. The timed GarbageCollection overload keeps a
 * running frame-time total in timeCount, shared by all callers. Sha1HexDigest relies on
 * GetAsHexaDecimal, and the tag overload of MyRayCastHit builds on the out-parameter one.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;


public static class Utility  {

    public enum GCMode{
        Normal = 0,
        Force = 1
    }

    
    /// <summary>
    /// Accumulated Time.deltaTime for the timed GarbageCollection overload; reset to zero whenever
    /// it triggers a collection.
    /// </summary>
    static float timeCount = 0.0f;
    static Dictionary<string, float> times = new Dictionary<string,float>();
    
    //gameobjectにファイルパスからテクスチャーをアタッチして表示
    public static void SetTexture( GameObject go, string filePath, bool unload) {
        // Any exception thrown while assigning is replaced by a new Exception whose message is
        // "path:", the path and "SetTexture". A load that is not a Texture assigns null instead of
        // throwing.
        try {
            go.renderer.material.mainTexture = Resources.Load(filePath) as Texture;
        }catch(Exception) {
            throw new Exception("path:" + filePath + "SetTexture");
        }
    }
    /// <summary>
    /// Extension-method form that always passes true for unload.
    /// </summary>
    public static void SetTexture(this GameObject go, string filePath) {
        SetTexture(go, filePath, true);
    }

    /// <summary>
    /// 不要になったアセットを解除する
    /// </summary>
    public static void ResourcesUnload() {
        Resources.UnloadUnusedAssets();
    }

    public static void GarbageCollection( GCMode gcMode = GCMode.Normal) {
        switch( gcMode ){
        case GCMode.Normal:
            System.GC.Collect();
            break;
        // Blocks the calling thread for about 90 ms of sleeps between repeated collections and a
        // wait for pending finalizers.
        case GCMode.Force:

            System.GC.Collect();
            System.Threading.Thread.Sleep(30);
            System.GC.WaitForPendingFinalizers();
            System.Threading.Thread.Sleep(30);
            System.GC.Collect();
            System.Threading.Thread.Sleep(30);
            System.GC.Collect();
            System.GC.Collect();
            System.GC.Collect();
            System.GC.Collect();
            break;
        }
    }

    /// <summary>
    /// Meant to be called every frame. For example, with time 5 at 60 frames per second, a
    /// collection runs once the total passes 5 seconds, about every 301 frames.
    /// </summary>
    public static void GarbageCollection( float time ) {
        timeCount += Time.deltaTime;
        if(timeCount > time){
            timeCount = 0.0f;
            GarbageCollection( GCMode.Normal );
        }
    }

    /// <summary>
    /// RayCastHitした時１、していない時０を返す。
    /// </summary>
    /// <param name="hit">Hit.</param>
    public static bool MyRayCastHit(out RaycastHit hit){
        // Only casts while the left mouse button is held. On a miss, hit is a default RaycastHit
        // whose transform is null.
        if ( Input.GetMouseButton(0) ) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if( Physics.Raycast(ray, out hit)){
                Debug.DrawRay(ray.origin , hit.transform.position - ray.origin, Color.green);
                return true;
            }
        }
        hit = new RaycastHit();
        return false;
    }



    /// <summary>
    /// 押したobjectのタグを見て、returnする。プレハブ化したオブジェクトのタグを見て選択する時に使う
    /// </summary>
    /// <param name="tag">Tag.</param>
    public static bool MyRayCastHit(string tag){
        RaycastHit hit;
        // The tag is read only after a hit, so the null transform of a miss is never touched.
        if (MyRayCastHit(out hit) && hit.transform.tag == tag) {
            return true;
        }
        return false;
    }

    public static long GetNowUnixTime() {
        // The long cast applies to TotalSeconds before the multiplication, so the result is whole
        // seconds times 1000; for example, 12.7 seconds gives 12000.
        long unixTime = (long)( System.DateTime.Now.ToUniversalTime() - new System.DateTime(1970,1,1,0,0,0,0)).TotalSeconds * 1000L;
        return unixTime;
    }

    public static int GetJSTHour() {
        // Adds nine hours to the UTC hour and wraps at 24, so UTC 15 gives 0 and UTC 20 gives 5.
        return ((System.DateTime.UtcNow.Hour + 9) % 24);
    }

    /// <summary>
    /// SHA1HexDigestをかます。
    /// </summary>
    /// <returns>
    /// SHA1を16進40ケタで表現した文字列
    /// </returns>
    /// <param name='str'>
    /// 平文
    /// </param>
    public static string Sha1HexDigest( string str)
    {
        SHA1 sha1 = new SHA1Managed() ;
        ASCIIEncoding enc = new ASCIIEncoding() ;
        // ASCIIEncoding turns each non-ASCII character into '?', so such inputs hash as if they
        // contained '?'.
        byte[] buffer = enc.GetBytes(str) ;
        byte[] bref = sha1.ComputeHash(buffer) ;
		return GetAsHexaDecimal(bref);
    }


    /// <summary>
    /// byteを空白区切りの10進数の文字列に
    /// </summary>
    /// <returns>
    /// 変換した文字列
    /// </returns>
    /// <param name='bytes'>
    /// 変換するbyte配列
    /// </param>
    public static string GetAsString(byte[] bytes) {
        StringBuilder result = new StringBuilder();
        
        for(int i = 0, max = bytes.Length; i < max; i++) {
            result.Append(bytes[i]);
            if(i != max - 1) {
                result.Append(' ');
            }
        }
        return result.ToString();
    }
    
   
    /// <summary>
    /// byteを16進に
    /// </summary>
    /// <returns>
    /// 16進の文字列
    /// </returns>
    /// <param name='bytes'>
    /// 変換するbyte配列
    /// </param>
    public static string GetAsHexaDecimal(byte[] bytes) {
        StringBuilder result = new StringBuilder();
        
        for(int i = 0, max = bytes.Length; i < max; i++) {
            // The format pads each byte to width two with a space, which Replace turns into a
            // zero. For example, 10 gives "0a" and 255 gives "ff", in lowercase.
            result.Append(string.Format("{0,2:x}", bytes[i]).Replace(" ", "0"));
        }
        return result.ToString();
    }

	public static string StringFromDan(int dan) {
		// A negative value gives its absolute value followed by the kyu suffix, so -3 gives "3級".
		// Values 0 to 9 map to the first through tenth dan titles, and anything higher gives "--".
		if (dan < 0) {
			return string.Format("{0}級",-dan);
		}
		if (dan == 0) { return "初段"; }
		if (dan == 1) { return "二段"; }
		if (dan == 2) { return "三段"; }
		if (dan == 3) { return "四段"; }
		if (dan == 4) { return "五段"; }
		if (dan == 5) { return "六段"; }
		if (dan == 6) { return "七段"; }
		if (dan == 7) { return "八段"; }
		if (dan == 8) { return "九段"; }
		if (dan == 9) { return "十段"; }
		return "--";
	} 

    //ゲーム画面上で座標変換した、見えている場所の座標を返す
    public static bool GetGameViewInputPos(out Vector3 v){
        Vector3 screenPos = Input.mousePosition;
        // Removes the ChangeCameraSize margin and divides by the game-view size. For example, a
        // margin of 100 with width 800 maps mouse x 500 to 0.5. v is set even when the result is
        // false.
        screenPos.x = (screenPos.x - ChangeCameraSize.widthMargin) / ChangeCameraSize.gameViewWidth;
        screenPos.y = (screenPos.y - ChangeCameraSize.heightMargin) / ChangeCameraSize.gameViewHeight;
        v = screenPos;
        return !(screenPos.x > 1  ||  screenPos.x < 0  ||  screenPos.y < 0 || screenPos.y > 1);
    }

    public static int SimpleSha(string msg){
        int hash = 5381;
        for (int i = 0,iMax = msg.Length; i < iMax;i++){
            // Masking to 24 bits after each step keeps hash below 16777216, so the next
            // multiplication by 33 cannot overflow. "a" gives 5381 * 33 + 97 = 177670, and an
            // empty string gives 5381.
            hash = hash * 33 + msg[i];
            hash &= 0x00FFFFFF;
        }
        return hash;
    }

    //2DGUIなどで使用するMeshの生成ポリゴンの形を設定できます。
    public static Mesh CreateMeshPlane(float size, float startU, float startV, float sizeU, float sizeV) {
        Mesh mesh = new Mesh();
        // A square in the XZ plane at y 0 with side 2 * size, so size 0.5 gives one unit.
        Vector3[] vector = {
            new Vector3(+size, 0, -size),
            new Vector3(-size, 0, -size),
            new Vector3(+size, 0, +size),
            new Vector3(-size, 0, +size),
        };
        float endU = startU + sizeU;
        float endV = startV + sizeV;
        // U runs from startU at +x to endU at -x, and V from endV at -z to startV at +z. For
        // example, startU 0.5 with sizeU 0.25 ends at 0.75.
        Vector2[] uv = {
            new Vector2(startU, endV),
            new Vector2(endU,   endV),
            new Vector2(startU, startV),
            new Vector2(endU,   startV),
        };
        int[] triangles = {
            0, 1, 2,
            1, 3, 2,
        };
        mesh.vertices = vector;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.Optimize();
        return mesh;
    }

    public static Material CreateMaterial(){
        return new Material(Shader.Find("Unlit/Transparent"));
    }

    /// <summary>
    /// Used as the suffix of the web-player and other-platform IDs in Native.MyUdid.
    /// </summary>
    public static string GetHashedUdid() {
        return "mobile";
    }

    public static void SysInfo(){
        string str = "------------------------------\n";
        str+= "[SystemInfo]\n";
        str+= "operatingSystem : " + SystemInfo.operatingSystem + "\n";
        str+= "processorType : " + SystemInfo.processorType + "\n";
        str+= "processorCount : " + SystemInfo.processorCount + "\n";
        str+= "systemMemorySize : " + SystemInfo.systemMemorySize + "\n";
        str+= "graphicsMemorySize : " + SystemInfo.graphicsMemorySize + "\n";
        str+= "graphicsDeviceName : " + SystemInfo.graphicsDeviceName + "\n";
        str+= "graphicsDeviceVendor : " + SystemInfo.graphicsDeviceVendor + "\n";
        str+= "graphicsDeviceVersion : " + SystemInfo.graphicsDeviceVersion + "\n";
        str+= "graphicsShaderLevel : " + SystemInfo.graphicsShaderLevel + "\n";
        str+= "graphicsPixelFillrate : " + SystemInfo.graphicsPixelFillrate + "\n";
        str+= "supportsShadows : " + SystemInfo.supportsShadows + "\n";
        str+= "supportsRenderTextures : " + SystemInfo.supportsRenderTextures + "\n";
        str+= "supportsImageEffects : " + SystemInfo.supportsImageEffects + "\n";
        str+= "supportedRenderTargetCount : " + SystemInfo.supportedRenderTargetCount + "\n";
        str+= "deviceName : " + SystemInfo.deviceName + "\n";
        str+= "deviceModel : " + SystemInfo.deviceModel + "\n";
        str+= "supportsAccelerometer : " + SystemInfo.supportsAccelerometer + "\n";
        str+= "supportsGyroscope : " + SystemInfo.supportsGyroscope + "\n";
        str+= "supportsLocationService : " + SystemInfo.supportsLocationService + "\n";
        str+= "supportsVibration : " + SystemInfo.supportsVibration + "\n";
        str+= "deviceType : " + SystemInfo.deviceType + "\n";
        str+= "------------------------------\n";
    }

    public static void TimeCheckStart(string key = "_")    {
    }

    public static void TimeCheckEndAndStart(string key = "_")    {
        
    }

    public static void TimeCheckEnd(string key = "_")    {
    }

    /// <summary>
    /// The x value reduces to x divided by the width, and y is flipped. For example, on 800x600,
    /// (200, 150) gives (0.25, 0.75).
    /// </summary>
    public static Vector2 ScreenToProjectionPos(float x, float y){
        return new Vector2(
            1 - (Screen.width - x)/Screen.width,
                 (Screen.height - y)/Screen.height);
    }
    
    public static bool GetMouseButtonDown(int button = 0){
    
        return Input.GetMouseButtonDown(button);
    }
    
    
    /// <summary>
    /// True on each frame while the left mouse button is held.
    /// </summary>
    public static bool GetPressButton(){
        
        return Input.GetMouseButton(0);
    }
}
