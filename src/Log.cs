using UnityEngine;
using System.Text;

/// <summary>
/// Usage counters sent with the NEWS line. Each name keeps its value in PlayerPrefs under
/// "Log." + the name, so the counts survive restarts.
/// </summary>
public static class Log
{
    public enum Name
    {
        // Lobby buttons (Native)
        PressPracticeButton,
        PressMypageButton,
        PressKansenButton,
        PressSearchButton,
        PressMoneyButton,
        PressSetButton,
        PressDuelButton,
        ShowGameInfoCount,

        // Setting screen
        SelectNormal,
        SelectBullet,
        ChangeFriendMode,
        PressSettingCancel,
        PressSettingDuelButton,
        FriendBullet,
        DuelBullet,
        FriendNormal,
        DuelNormal,

        // Game screen
        ShowGameInfoRightDownCount,
        MenuPushCount,

        // Practice
        PracticeEasy,
        PracticeNormal,
        PracticeHard,
        PracticeGuestWin,
        PracticeGuestLose,
        PracticePlayerWin,
        PracticePlayerLose,
        PracticeGuestRating,
        PracticePlayerRating,
        PracticeEasyRating,
        PracticeNormalRating,
        PracticeHardRating,

        Max,
    }

    public static void IncData(Name name)
    {
        SetData(name, GetData(name) + 1);
    }

    public static void SetData(Name name, int value)
    {
        PlayerPrefs.SetInt(GetSaveName(name), value);
    }

    /// <summary>
    /// Every counter as "name:value", joined with '|' (no spaces, as the NEWS line is split on
    /// them).
    /// </summary>
    public static string GetLogData()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < (int)Name.Max; i++)
        {
            if (i > 0)
            {
                sb.Append('|');
            }
            Name name = (Name)i;
            sb.Append(name.ToString()).Append(':').Append(GetData(name));
        }
        return sb.ToString();
    }

    private static int GetData(Name name)
    {
        return PlayerPrefs.GetInt(GetSaveName(name), 0);
    }

    private static string GetSaveName(Name name)
    {
        return "Log." + name.ToString();
    }
}
