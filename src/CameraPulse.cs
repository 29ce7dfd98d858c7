/*
 * Jitters the main camera around the position captured in Start, and on destruction puts it back
 * after playing a voice clip chosen by the ply count.
 */
using UnityEngine;
using PonanzaQuartette.Search;

public class CameraPulse : MonoBehaviour
{
    public GameObject BlackOut;
    Vector3 pos;

    float time;
    void Start()
    {
        pos = Camera.mainCamera.transform.position;
    }

    void Update()
    {
        time = time + Time.deltaTime;
        // The offset changes only every 0.05 s, so one second gives seeds 0 to 19, and the same
        // seed always yields the same jitter.
        int seed = (int)(time / 0.05f);
        int rand = new System.Random(seed).Next();
        Camera.mainCamera.transform.position = pos + new Vector3(0.05f * Mathf.Sin(rand), 0, 0.15f * Mathf.Cos(rand));
    }

    void OnDestroy()
    {
        int? ply = GlobalManager.GetPly();
        if (ply.HasValue)
        {
            if (ply.Value <= 70)
            {
                Voice.Play(Voice.List.StartEnd);
            }
            else if (ply.Value <= 100)
            {
                Voice.Play(Voice.List.Win_Normal);
            }
            else
            {
                Voice.Play(Voice.List.Win_Hard);
            }
        }
        Camera.mainCamera.transform.position = pos;
    }
}
