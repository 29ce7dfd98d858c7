/*
 * Shows this mesh and bobs it along z around its start position while the player has no name; with
 * a name it stays hidden and still.
 */
using UnityEngine;

public class PracticeExplantion : MonoBehaviour {

    [SerializeField] private float Speed = 3f;	//移動速度
    [SerializeField] private float Range = 1.8f;    //移動端からの距離

    private Vector3 startPosition;
    private bool isActive;
    private MeshRenderer meshRenderer;

    // Use this for initialization
    void Start()
    {
        startPosition = transform.position;
        meshRenderer = gameObject.GetComponent<MeshRenderer>();
        isActive = false;
    }

    //ゴールデンID非登録時のみ動作
    void Update()
    {
        if (string.IsNullOrEmpty(Native.MyName()))
        {
            isActive = true;
            meshRenderer.enabled = true;
        }
        else
        {
            isActive = false;
            meshRenderer.enabled = false;
        }
        if (!isActive)
        {
            return;
        }
        //上下に移動する
        transform.position = startPosition + new Vector3(0, 0, Mathf.Sin(Speed * Time.time)) * Range;
    }
}
