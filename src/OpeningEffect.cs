/*
 * Plays the opening backdrop while active: it clones one of two haze prefabs at random intervals,
 * 1.75 to 4 seconds by default, and a lightning prefab every 10 seconds. The WebView object's
 * create and destroy events switch it on and off; without a WebView it stays on.
 */
using UnityEngine;

// モヤ出現！！、稲妻出現！！
public class OpeningEffect : MonoBehaviour
{
    [SerializeField] private GameObject moya1;
    [SerializeField] private GameObject moya2;
    [SerializeField] private GameObject lightning;

    [SerializeField]
    private float moyaSpawnTimeMin = 1.75f;
    [SerializeField]
    private float moyaSpawnTimeMax = 4.00f;

    private float nextMoyaTime;//次のモヤスポーンまでの時間
    private float totalTime; //総合時間
    private int lightningCnt = 1; //雷回数
    private WebViewInterface webView;
    private bool isActive = true;


    // Use this for initialization
    void Start()
    {
        var webViewObject = GameObject.FindGameObjectWithTag("WebView");
        webView = webViewObject != null ? webViewObject.GetComponent<WebViewInterface>() : null;
        if (webView != null)
        {
            webView._ObjCreate += CreateObj;
            webView._ObjDestroy += DestroyObj;
        }
    }

    void OnDestroy()
    {
        if (webView != null)
        {
            webView._ObjCreate -= CreateObj;
            webView._ObjDestroy -= DestroyObj;
        }
    }

    private void CreateObj()
    {
        isActive = true;
    }

    private void DestroyObj()
    {
        isActive = false;
    }

    // Update is called once per frame
    void Update()
    {
        // While inactive, both timers pause rather than catching up.
        if (!isActive) return;

        //モヤ演出
        nextMoyaTime -= Time.deltaTime;
        // nextMoyaTime starts at 0, so the first active frame spawns haze at once.
        if (nextMoyaTime < 0)
        {
            //クールタイムランダム
            nextMoyaTime = UnityEngine.Random.Range(moyaSpawnTimeMin, moyaSpawnTimeMax);
            // Each prefab has even odds, as int Range(0, 2) returns 0 or 1.
            GameObject moyaObj = (UnityEngine.Random.Range(0, 2) == 0) ? moya1 : moya2;
            Instantiate(moyaObj);
        }

        //稲妻演出
        totalTime += Time.deltaTime;
        if (totalTime >= 10.0f)
        {
            // The counter starts at 1, so only the first two strikes play thunder; later ones are
            // silent.
            if (lightningCnt >= 0)
            {
                lightningCnt--;
                SE.Play(SE.List.Thunder_2);
            }

            GameObject lightningObj = Instantiate(lightning) as GameObject;
            lightningObj.transform.position += new Vector3(0, 0.005f, 0);
            totalTime = 0.0f;
        }
    }
}
