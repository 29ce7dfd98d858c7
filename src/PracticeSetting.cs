/*
 * Holds the practice-mode flag and the saved opponent level, and maps each EvaluatorLevel to a
 * starting dan and to a bot name that PracticeShogiData uses as a record key. SetEasy, SetNomal
 * and SetHard play a tone, move the toggle marker and persist the level. LoadPracticeMode sets
 * PracticeMode, counts the choice in Log and the logging system, then loads the practice scene.
 * Start must find the toggle object before any of the level methods run.
 */
using UnityEngine;

public class PracticeSetting : MonoBehaviour
{
    /// <summary>
    /// Static, so it stays set across scene loads; ChessClock and Setting both read it.
    /// </summary>
    public static bool PracticeMode = false;

    private static GameObject toggle;

    public static PonanzaQuartette.Search.EvaluatorLevel GetLevel()
    {
        const string levelSaveKey = "EvaluatorLevel";

        // -1 marks a missing key; a missing or unknown stored value falls back to Easy, and the
        // three known values pass through unchanged.
        int level = PlayerPrefs.GetInt(levelSaveKey, -1);
        if (level == -1)
        {
            level = (int)PonanzaQuartette.Search.EvaluatorLevel.Easy;
        }
        else if (level == (int)PonanzaQuartette.Search.EvaluatorLevel.Easy)
        {
        }
        else if (level == (int)PonanzaQuartette.Search.EvaluatorLevel.Normal)
        {
        }
        else if (level == (int)PonanzaQuartette.Search.EvaluatorLevel.Hard)
        {
        }
        else
        {
            level = (int)PonanzaQuartette.Search.EvaluatorLevel.Easy;
        }

        return (PonanzaQuartette.Search.EvaluatorLevel)level;
    }

    public static int GetLevelDan()
    {
        return GetLevelDan(GetLevel());
    }

    /// <summary>
    /// The dans are negative, so with DanToRating's (dan + 9) × 150 Easy starts at rating 150,
    /// Normal at 450 and Hard at 750, while an unknown level gives -10, i.e. -150.
    /// </summary>
    public static int GetLevelDan(PonanzaQuartette.Search.EvaluatorLevel level)
    {
        switch (level)
        {
            case PonanzaQuartette.Search.EvaluatorLevel.Easy:
                return -8;
            case PonanzaQuartette.Search.EvaluatorLevel.Normal:
                return -6;
            case PonanzaQuartette.Search.EvaluatorLevel.Hard:
                return -4;
            default:
                return -10;
        }
    }

    public static string GetLevelPonaName()
    {
        return GetLevelPonaName(GetLevel());
    }

    /// <summary>
    /// These names must match the cases in GameData.GetUserData, which marks them as bots; any
    /// other name is treated as a human player.
    /// </summary>
    public static string GetLevelPonaName(PonanzaQuartette.Search.EvaluatorLevel level)
    {
        switch (level)
        {
            case PonanzaQuartette.Search.EvaluatorLevel.Easy:
                return "PonaQ30";
            case PonanzaQuartette.Search.EvaluatorLevel.Normal:
                return "PonaQ20";
            case PonanzaQuartette.Search.EvaluatorLevel.Hard:
                return "PonaQ10";
            default:
                return "PonaQX";
        }
    }
    void Start()
    {
        toggle = GameObject.FindGameObjectWithTag("toggle");
        SetToggle(GetLevel());
    }
    void SetEasy()
    {
        SE.Play(SE.List.pi0, 1.0f, Sound.GetPitchWhite(0));
        SetToggle(PonanzaQuartette.Search.EvaluatorLevel.Easy);
    }

    void SetNomal()
    {
        SE.Play(SE.List.pi0, 1.0f, Sound.GetPitchWhite(1));
        SetToggle(PonanzaQuartette.Search.EvaluatorLevel.Normal);
    }

    void SetHard()
    {
        SE.Play(SE.List.pi0, 1.0f, Sound.GetPitchWhite(2));
        SetToggle(PonanzaQuartette.Search.EvaluatorLevel.Hard);
    }

    /// <summary>
    /// The toggle's z marks the choice at -1, 0 or 1; an unknown level leaves the marker in place
    /// but is still saved.
    /// </summary>
    void SetToggle(PonanzaQuartette.Search.EvaluatorLevel level)
    {
        switch (level)
        {
            case PonanzaQuartette.Search.EvaluatorLevel.Easy:
                toggle.transform.position = new Vector3(1.8f, 1, -1f);
                break;
            case PonanzaQuartette.Search.EvaluatorLevel.Normal:
                toggle.transform.position = new Vector3(1.8f, 1, 0f);
                break;
            case PonanzaQuartette.Search.EvaluatorLevel.Hard:
                toggle.transform.position = new Vector3(1.8f, 1, 1f);
                break;
            default:
                break;
        }

        // Uses the same key as GetLevel's levelSaveKey and saves at once.
        PlayerPrefs.SetInt("EvaluatorLevel", (int)level);
        PlayerPrefs.Save();
    }

    public void LoadOpening() { Application.LoadLevel("Opening"); }

    void LoadPracticeMode()
    {
        PracticeMode = true;
        switch (GetLevel())
        {
            case PonanzaQuartette.Search.EvaluatorLevel.Easy:
                Log.IncData(Log.Name.PracticeEasy);
                break;
            case PonanzaQuartette.Search.EvaluatorLevel.Normal:
                Log.IncData(Log.Name.PracticeNormal);
                break;
            case PonanzaQuartette.Search.EvaluatorLevel.Hard:
                Log.IncData(Log.Name.PracticeHard);
                break;
        }

        // An object named LoggingSystem must exist here; the event name is "Practice" plus the
        // level's enum name, e.g. PracticeHard.
        GameObject loggingSystem = GameObject.Find("LoggingSystem");
        loggingSystem.GetComponent<MyLoggingSystem>().AddEvent("Practice" + GetLevel());

        Application.LoadLevel("PracticeShogi");
    }
}
