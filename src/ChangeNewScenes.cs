/*
 * Loads a random background prefab from Resources once a ply exists, then replaces it every 305
 * seconds while Kishin.IsRunning() is false, placing UtilityBlack 0.35 s before each swap.
 */
using UnityEngine;

public class ChangeNewScenes : MonoBehaviour
{
    public GameObject UtilityBlack;

    private const string prefabPath = "Prefabs/Stage/";
    [SerializeField]
    private string[] BgName;
    GameObject scene;

    float time;

    bool setBlack = false;
    int lastIndex = -1;
    void Start()
    {
    }

    void Update()
    {
        if(GlobalManager.GetPly() != null && scene == null)
        {
            CreateNewScene();
        }

        if (Kishin.IsRunning())
        {
            return;
        }

        if (Time.time - time > 304.65f && !setBlack)
        {
            Instantiate(UtilityBlack);
            setBlack = true;
        }
        if (Time.time - time > 305.0f)
        {
            CreateNewScene();
        }
    }

    void CreateNewScene()
    {
        int index;
        // Rerolls until the index differs from the last one; a single entry may repeat, otherwise
        // this loop would never end.
        do
        {
            index = Random.Range(0, BgName.Length);
        }
        while(index == lastIndex && BgName.Length != 1);

        lastIndex = index;

        if (scene != null)
        {
            Destroy(scene);
        }
        scene = (GameObject)Instantiate(Resources.Load(prefabPath + BgName[lastIndex]));
        Resources.UnloadUnusedAssets();
        // Restarts the interval and re-arms the blackout for the next swap.
        time = Time.time;

        setBlack = false;
    }
}
