using UnityEngine;

/// <summary>
/// The login cookie (name and token) kept in PlayerPrefs, and the player's avatar and dan as last
/// seen in a game's information.
/// </summary>
public static class Login
{
    private const string nameKey = "Login.name";
    private const string tokenKey = "Login.token";

    private const string defAvaterName = "0001";
    /// <summary>
    /// 10級, the lowest rank.
    /// </summary>
    private const int defDan = -10;

    /// <summary>
    /// Set by GameInfo from our side of each game; the practice game shows them for the human.
    /// </summary>
    public static string avaterName = defAvaterName;
    public static int dan = defDan;

    /// <summary>
    /// The stored login name, or null when nobody is logged in.
    /// </summary>
    public static string name
    {
        get { return Load(nameKey); }
    }

    /// <summary>
    /// The stored login token, or null when nobody is logged in.
    /// </summary>
    public static string token
    {
        get { return Load(tokenKey); }
    }

    public static void SetCookie(string name, string token)
    {
        PlayerPrefs.SetString(nameKey, name ?? string.Empty);
        PlayerPrefs.SetString(tokenKey, token ?? string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Forgets the cookie; the avatar and dan go back to a guest's.
    /// </summary>
    public static void ResetCookie()
    {
        PlayerPrefs.DeleteKey(nameKey);
        PlayerPrefs.DeleteKey(tokenKey);
        PlayerPrefs.Save();
        avaterName = defAvaterName;
        dan = defDan;
    }

    private static string Load(string key)
    {
        string value = PlayerPrefs.GetString(key, string.Empty);
        return string.IsNullOrEmpty(value) ? null : value;
    }
}
