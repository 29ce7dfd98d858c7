/*
 * Holds the selected game mode and the friend-mode flag, and turns them into what other code asks
 * for: a time limit for ChessClock, a mode suffix, and selection counters in Log. The mode lives
 * in GameSetting.Config and so survives restarts. SetNormal, SetBullet and SetFriend update the
 * toggle and colours, and LoadShogiMode logs the chosen combination before loading the Shogi
 * scene.
 */
using UnityEngine;

public class Setting : MonoBehaviour
{
    /// <summary>
    /// Stored in Config as its int value; a stored number that is neither Normal nor Bullet casts
    /// to an unnamed GameMode and takes the default branches below.
    /// </summary>
    enum GameMode
    {
        Normal, Bullet, Max
    }

    public static bool IsBulletGame()
    {
        return GetMode() == GameMode.Bullet;
    }

    public static bool IsNormalGame()
    {
        return GetMode() == GameMode.Normal;
    }

    /// <summary>
    /// Practice mode always gives an empty suffix; otherwise Bullet gives "sb", and Normal or an
    /// unknown value gives none.
    /// </summary>
    public static string GetGameModeName()
    {
        if (PracticeSetting.PracticeMode)
        {
            return string.Empty;
        }

        switch (GetMode())
        {
            case GameMode.Normal:
                return string.Empty;
            case GameMode.Bullet:
                return "sb";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Friend mode appends "/f", so a bullet friend game gives "sb/f" and a normal one "/f".
    /// </summary>
    public static string GetAskGameModeName()
    {
        return friendMode ? GetGameModeName() + "/f" : GetGameModeName();
    }

    /// <summary>
    /// Limits are in seconds: 600 for Normal or an unknown mode and 180 for Bullet; ChessClock sets
    /// its red-time mark at 30% of this, i.e. 180 or 54.
    /// </summary>
    public static int GetGameLimitTime()
    {
        switch (GetMode())
        {
            case GameMode.Normal:
                return 600;
            case GameMode.Bullet:
                return 180;
            default:
                return 600;
        }
    }

    private static GameMode GetMode()
    {
        return (GameMode)GameSetting.Config.GetData(GameSetting.Config.Name.GameMode);
    }

    [SerializeField]
    private GameObject toggle;

    [SerializeField]
    private MeshRenderer friendMeshRenderer;
    [SerializeField]
    private MeshRenderer friendBGMeshRenderer;

    public static bool friendMode { get; private set; }

    void Start()
    {
        SetToggle(GetMode());
        SetFriendView();
    }

    void SetNormal()
    {
        SE.Play(SE.List.pi0, 1.0f, Sound.GetPitchWhite(0));

        Log.IncData(Log.Name.SelectNormal);
        SetToggle(GameMode.Normal);
    }

    void SetBullet()
    {
        SE.Play(SE.List.pi0, 1.0f, Sound.GetPitchWhite(2));

        Log.IncData(Log.Name.SelectBullet);
        SetToggle(GameMode.Bullet);
    }

    /// <summary>
    /// Flips the flag. It is never persisted, so each run starts with friend mode off.
    /// </summary>
    void SetFriend()
    {
        Log.IncData(Log.Name.ChangeFriendMode);
        friendMode = !friendMode;

        // The alert is shown only when friend mode is switched on.
        if (friendMode)
        {
            SE.Play(SE.List.pi1, 1.0f, Sound.GetPitchWhite(2));
            Native.Alert("友達対局モードに変更します。", "お互いに友達登録をしている人同士が、このモードで対局開始を押し、お互いに対局を待っていると、友達同士で対局できます。");
        }
        else
        {
            SE.Play(SE.List.pi1, 1.0f, Sound.GetPitchWhite(0));
        }

        SetFriendView();
    }

    /// <summary>
    /// On shows a white label on a yellow back; off shows a half-transparent label on dark grey.
    /// </summary>
    void SetFriendView()
    {
        if (friendMode)
        {
            friendMeshRenderer.material.color = Color.white;
            friendBGMeshRenderer.material.color = Color.yellow;
        }
        else
        {
            friendMeshRenderer.material.color = new Color32(255, 255, 255, 128);
            friendBGMeshRenderer.material.color = new Color32(64, 64, 64, 255);
        }
    }

    /// <summary>
    /// Besides moving the marker, this writes the mode to Config, so Start's call re-saves the
    /// loaded mode and each press is written to PlayerPrefs.
    /// </summary>
    void SetToggle(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.Normal:
                {
                    toggle.transform.position = new Vector3(1.8f, 1, -1.25f);
                }
                break;
            case GameMode.Bullet:
                {
                    toggle.transform.position = new Vector3(1.8f, 1, -0.25f);
                }
                break;
            default:
                break;
        }
        GameSetting.Config.SetData(GameSetting.Config.Name.GameMode, (int)mode);
    }

    public void LoadOpening() { Log.IncData(Log.Name.PressSettingCancel); Application.LoadLevel("Opening"); }

    private void LoadShogiMode()
    {
        Log.IncData(Log.Name.PressSettingDuelButton);

        // Four counters split the duel start by mode and friend flag before the scene loads.
        if (IsBulletGame())
        {
            if (friendMode)
            {
                Log.IncData(Log.Name.FriendBullet);
            }
            else
            {
                Log.IncData(Log.Name.DuelBullet);
            }
        }
        else
        {
            if (friendMode)
            {
                Log.IncData(Log.Name.FriendNormal);
            }
            else
            {
                Log.IncData(Log.Name.DuelNormal);
            }
        }

        Application.LoadLevel("Shogi");
    }
}
