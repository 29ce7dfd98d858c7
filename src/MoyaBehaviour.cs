/*
 * Places a haze instance at a random point with a random size and speed, moves it right each
 * frame, and destroys it once no camera sees it.
 */
using UnityEngine;

// モヤ管理クラス
public class MoyaBehaviour : MonoBehaviour {

    private float speed;

    void Start () {
        //位置、大きさ、速さ、透明度をランダムで設定
        int posX = UnityEngine.Random.Range(-6, -10);
        float posY = 0.01f;
        int posZ = UnityEngine.Random.Range(-1, 5);
        gameObject.transform.position = new Vector3(posX, posY, posZ); //スポーン地点

        float colorRate = UnityEngine.Random.Range(0.5f, 1.0f); //色薄
        // colorRate also scales size and speed, e.g. 0.8 and 0.5 give scale 0.05 and speed 1 to
        // 1.5.
        float scaleRate = UnityEngine.Random.Range(0.625f, 0.8f) * 0.125f * colorRate;
        gameObject.transform.localScale *= scaleRate;
        speed = UnityEngine.Random.Range(2.0f, 3.0f) * colorRate;
	}
    //カメラの撮影外に出たら勝手に消滅
    void OnBecameInvisible()
    {
        Destroy(gameObject);
    }
	
	// Update is called once per frame
	void Update ()
    {
        gameObject.transform.position += Vector3.right * Time.deltaTime * speed;
    }
}
