/*
 * Two components driven by Global callbacks, each choosing its player slot by id. AvaterView
 * queues an avatar texture request on DownLoad.wwwDownloads when player info is shown, and reveals
 * its mesh once a texture arrives. Clock redraws one player's remaining time as m:ss on every
 * clock update, coloured by the turn and low-time values. Both subscribe in Start and unsubscribe
 * in OnDisable.
 */
using UnityEngine;

public class AvaterView : MonoBehaviour
{
    public int id;

    MeshRenderer meshRenderer;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        // Each instance gets its own material and stays hidden until a texture arrives; OnDisable
        // destroys both the material and its texture.
        Material material = new Material(Shader.Find("Unlit/Texture"));
        meshRenderer.material = material;
        meshRenderer.enabled = false;

        Global._CallBackShowPlayerInfo += InitAvater;
    }

    void OnDisable()
    {
        GameObject.Destroy(meshRenderer.material.mainTexture);
        GameObject.Destroy(meshRenderer.material);

        Global._CallBackShowPlayerInfo -= InitAvater;
    }

    void InitAvater()
    {
        DownLoad.wwwDownloads.Add(new DownLoad.WWWDownloadTexture(
            delegate(Texture texture)
            {
                // A null result leaves the mesh as it was; otherwise the old texture is destroyed
                // before the new one takes its place.
                if (texture == null)
                {
                    return;
                }
                GameObject.Destroy(meshRenderer.material.mainTexture);
                meshRenderer.material.mainTexture = texture;
                meshRenderer.enabled = true;
            },
            Global.apiServer + "/images/avatar/" + Global.gameInfo.GetPlayerInfo(id).avatar + "-" + Global.gameInfo.GetPlayerAvaterDirection(id) + ".png", 20));
    }
}

public class Clock : MonoBehaviour
{
    public int id;

    SpriteText spriteText;
    MeshRenderer meshRenderer;
    void Start()
    {
        spriteText = GetComponent<SpriteText>();
        meshRenderer = GetComponent<MeshRenderer>();

        Global._CallBackShowPlayerInfo += InitClock;
        Global._CallBackUpdateClock += UpdateClock;
    }

    void InitClock()
    {
        meshRenderer.enabled = true;
    }

    void UpdateClock(int[] t, int[] player, int[] special)
    {
        int seconds = t[id];
        int playerTurn = player[id];
        // With 0/1 flags, displayState is the turn value plus twice the low-time value: 0 is idle,
        // 1 is to move, 2 is idle and low, 3 is to move and low; for example, player 1 and special
        // 1 give 3, bright red, and any other sum is drawn black.
        int displayState = playerTurn + special[id] * 2;

        spriteText.Text = TimeToClockString(seconds);

        Color color;
        switch (displayState)
        {
            case 0:
                color = new Color(1, 1, 1, 0.35f);
                break;
            case 1:
                color = new Color(1, 1, 1, 0.8f);
                break;
            case 2:
                color = new Color(1.0f, 0.2f, 0, 0.35f);
                break;
            case 3:
                color = new Color(1.0f, 0.2f, 0, 0.8f);
                break;
            default:
                color = new Color(0, 0, 0, 1);
                break;
        }
        spriteText.SetColor(color);
    }
    void OnDisable()
    {
        Global._CallBackShowPlayerInfo -= InitClock;
        Global._CallBackUpdateClock -= UpdateClock;
    }

    // 残り時間を文字列に変換
    string TimeToClockString(int sec)
    {
        string clockString = string.Empty;

        // Negative time is clamped to 0, so the display shows 0:00.
        if (sec < 0)
        {
            sec = 0;
        }

        clockString = string.Format("{0:D1}:{1:D2}", sec / 60, sec % 60);

        // Below ten minutes the text loses a digit (600 prints 10:00, 599 prints 9:59), and a
        // clock placed left of x = -1.85 is moved to -1.85.
        if (transform.localPosition.x < -1.85f && sec < 600)
        {
            Vector3 localPosition = transform.localPosition;
            localPosition.x = -1.85f;
            transform.localPosition = localPosition;
        }

        return clockString;
    }
}
