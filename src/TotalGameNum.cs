/*
 * Shows a running estimate of total games that grows between server updates. SetTotalGame, fed by
 * MyTcpip's EX INFO line, sets the base count and rate, folding any gap between shown and reported
 * totals into a temporary catch-up rate; SetPoisson turns a rate into a cumulative Poisson table.
 * Once per second CalcSpeed samples that table, Update adds to the count and redraws labels on
 * change, and AdjustNum credits time spent paused or between instances, measured from destroyTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class TotalGameNum : MonoBehaviour
{
    private const float calcInterval = 1f;

    private static float addNum = 0f;
    private static int oldAddNum = 0;
    private static float speed = 0f;
    private static int baseNum = 0;
    private static List<float> poissonDistribution;
    private static long setTime = 0;
    private static float calcTime = 0;
    private static float adjustTime = 0;
    private static float adjustTimeCount = 0;
    private static bool adjust = false;
    private static float infoSp = 0;

    private UILabel[] uls = null;

    public static void Reset()
    {
        baseNum = 0;
    }

    public static void SetTotalGame(int num, float sp)
    {
        adjust = false;
        infoSp = sp;
        if (baseNum == 0)
        {
            baseNum = num;
        }
        else
        {
            // Keeps the displayed number continuous and spreads the gap over the time since the
            // last update, e.g. shown 1000, reported 1030, 10 s later, sp 2 gives 5 per second for
            // 10 s.
            int shownNum = baseNum + oldAddNum;
            int gap = num - shownNum;
            adjustTime = (Utility.GetNowUnixTime() - setTime) / 1000f;
            if (adjustTime != 0)
            {
                sp += gap / adjustTime;
                adjustTimeCount = adjustTime;
                adjust = true;
            }
            // When the report is below the shown count, the count freezes instead of falling.
            if (sp < 0) sp = 0;
            baseNum = shownNum;
        }
        setTime = Utility.GetNowUnixTime();
        addNum = 0f;
        oldAddNum = 0;
        SetPoisson(sp);
        destroyTime = Utility.GetNowUnixTime();
    }

    private static long destroyTime = 0;

    void Start()
    {
        SetULS();
        AdjustNum();
    }

    private void SetULS()
    {
        if (uls == null)
        {
            uls = GetComponentsInChildren<UILabel>();
        }
    }

    void OnDestroy()
    {
        destroyTime = Utility.GetNowUnixTime();
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            destroyTime = Utility.GetNowUnixTime();
            SetText(string.Empty);
        }
        else
        {
            AdjustNum();
        }
    }

    void Update()
    {
        if (poissonDistribution == null) return;
        calcTime -= Time.deltaTime;
        if (adjust)
        {
            adjustTimeCount -= Time.deltaTime;
        }
        if (calcTime < 0)
        {
            if (adjust && adjustTimeCount < 0)
            {
                adjust = false;
                adjustTimeCount = 0;
                SetPoisson(infoSp);
            }
            CalcSpeed();
            calcTime = calcInterval;
        }

        // An empty label, as after a pause, forces a redraw even at zero speed.
        if (speed == 0 && uls[0].text != string.Empty) return;

        // Random(0, 2) averages 1, so mean growth stays at speed per second.
        addNum += speed * Time.deltaTime * Random.Range(0f, 2f);
        if ((int)addNum == oldAddNum && uls[0].text != string.Empty)
        {
            return;
        }
        oldAddNum = (int)addNum;
        //1000の位で右詰めすると五桁も表示するといろいろ面倒なことが発生したので、固定幅フォントを使用し左揃えで
        string text = string.Format("games {0:N0}", oldAddNum + baseNum);
        SetText(text);
    }

    private void SetText(string text)
    {
        SetULS();
        foreach (UILabel ul in uls)
        {
            ul.text = text;
        }
    }

    // destroytime からの待ち時間分の考慮
    private void AdjustNum()
    {
        if (poissonDistribution == null) return;
        if (destroyTime == 0) return;
        long nowTime = Utility.GetNowUnixTime();
        float passedTime = (nowTime - destroyTime) / 1000f;
        // While the catch-up period runs, it advances at the current speed, then uses infoSp, e.g.
        // 8 s away with 3 s left adds speed×3 plus infoSp×5.
        if (adjust)
        {
            if (passedTime < adjustTimeCount)
            {
                addNum += speed * passedTime;
                adjustTimeCount -= passedTime;
                return;
            }
            else
            {
                addNum += speed * adjustTimeCount;
                passedTime -= adjustTimeCount;
                adjustTimeCount = 0;
                adjust = false;
            }
        }
        addNum += infoSp * passedTime;
    }

    private void CalcSpeed()
    {
        float calcNum = Random.Range(0.0f, 1.0f);
        for (int i = 0; i < poissonDistribution.Count; i++)
        {
            // Inverse lookup of the cumulative table: the first index above a uniform draw is this
            // second's game count; a draw above the last sum leaves speed unchanged.
            if (poissonDistribution[i] > calcNum)
            {
                speed = i / calcInterval;
                return;
            }
        }
    }

    private static void SetPoisson(float sp)
    {
        if (sp < 0)
        {
            sp = 0;
        }
        else if (sp > 100)
        {
            sp = 100;
        }
        poissonDistribution = new List<float>();
        float sum = 0f;
        int index = 0;
        // Stops once the cumulative probability reaches 0.995, so the table covers all but the
        // rare tail; the rate is clamped to 0..100 first.
        while (sum < 0.995f)
        {
            float value = MyMath.Poisson(index, sp * calcInterval);
            sum += value;
            poissonDistribution.Add(sum);
            index++;
        }
    }

    private void Test()
    {
        int debugNum = oldAddNum + baseNum + Random.Range(-10, 10);
        SetTotalGame(debugNum, Random.Range(0.1f, 3f));
        Invoke("Test", Random.Range(3, 10));
    }
}
