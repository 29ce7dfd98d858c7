/*
 * Runs two countdown clocks: index 0 belongs to this player (MyTime reads it, and it runs while
 * GameSt is STM) and index 1 to the opponent. Remaining seconds go to Native.SetClock whenever a
 * shown second changes, and a timeout loss is reported when this player's time runs out. Update
 * waits for StartClock, then on each new ply starts the mover's stopwatch and stops the other one.
 * Remaining time is totalTime minus the whole seconds elapsed.
 */
using UnityEngine;

public class ChessClock : MonoBehaviour
{
    public class MyStopwatch : System.Diagnostics.Stopwatch
    {
        public void Update()
        {
        }
    }

    static int maxTime = 600;
    /// <summary>
    /// redTime is 30% of the limit; for example, 600 gives 180, and a side at or below it is
    /// flagged with 1 in SetClock.
    /// </summary>
    static int redTime = maxTime * 3 / 10;

    bool init;
    float initTime;
    int ply;

    static MyStopwatch[] time; //時間累積
    static int[] fixTime; //過去時間(比較をして差分カウントかストップする為)
    static int[] preTime; //過去時間(比較をして差分カウントかストップする為)
    static int[] totalTime; //時間累積
    void Start()
    {
        maxTime = Setting.GetGameLimitTime();
        redTime = maxTime * 3 / 10;
        init = false;
        initTime = 0;
        ply = -1;
        time = new MyStopwatch[2];
        time[0] = new MyStopwatch();
        time[1] = new MyStopwatch();

        fixTime = new int[] { maxTime, maxTime };
        preTime = new int[] { maxTime, maxTime };
        totalTime = new int[] { maxTime, maxTime };

        if (PracticeSetting.PracticeMode)
        {
            return;
        }

        Native.SetClock(preTime[0], preTime[1], GlobalManager.GameSt == GlobalManager.State.STM ? 1 : 0,
            GlobalManager.GameSt == GlobalManager.State.WAIT ? 1 : 0,
                        preTime[0] <= redTime ? 1 : 0, preTime[1] <= redTime ? 1 : 0);
    }

    void Update()
    {
        time[0].Update();
        time[1].Update();

        if (PracticeSetting.PracticeMode)
        {
            return;
        }

        if (GlobalManager.GetPly() == null ||
            GlobalManager.GameSt == GlobalManager.State.NONE ||
            GlobalManager.GameSt == GlobalManager.State.END)
        {
            return;
        }

        int? thinkPly = GlobalManager.GetPly();
        if (thinkPly == null)
        {
            throw new System.Exception();
        }

        if (!init)
        {
            // Before StartClock runs, the first Update pushes the initial clock once; initTime is
            // then nonzero, so later frames only add to it.
            if (initTime == 0)
            {
                Native.SetClock(preTime[0], preTime[1], GlobalManager.GameSt == GlobalManager.State.STM ? 1 : 0,
            GlobalManager.GameSt == GlobalManager.State.WAIT ? 1 : 0,
                        preTime[0] <= redTime ? 1 : 0, preTime[1] <= redTime ? 1 : 0);
                initTime += Time.deltaTime;
                return;
            }
            else
            {
                initTime += Time.deltaTime;
                return;
            }
        }

        // stm is 0 while GameSt is STM and 1 in any other state that reaches this point, such as
        // WAIT.
        int stm = (GlobalManager.GameSt == GlobalManager.State.STM ? 0 : 1);

        if (!time[stm].IsRunning)
        {
            // A stopped clock snapshots its remaining time into fixTime, the base that UseTime
            // measures from; the clock starts only after the ply passes the last one seen.
            fixTime[stm] = preTime[stm] = ColorTime(stm);

            if (GlobalManager.GetPly().Value > ply)
            {
                time[stm].Start();
                time[stm ^ 1].Stop();
                ply = GlobalManager.GetPly().Value;
            }
        }
        else
        {
            int seconds = ColorTime(stm);
            if (preTime[stm] != seconds)
            {
                preTime[stm] = seconds;
                Native.SetClock(preTime[0], preTime[1], GlobalManager.GameSt == GlobalManager.State.STM ? 1 : 0,
                    GlobalManager.GameSt == GlobalManager.State.WAIT ? 1 : 0,
                                preTime[0] <= redTime ? 1 : 0, preTime[1] <= redTime ? 1 : 0);

                // UseTime(0) counts the seconds since the last snapshot; once it is over 3 while
                // Kishin.IsRunning() is true, this side's clock is stopped.
                if (Kishin.IsRunning() && UseTime(0) > 3)
                {
                    time[0].Stop();
                }

                if (MyTcpip.CommnicationDisturbance[0] || MyTcpip.CommnicationDisturbance[1])
                {
                    time[1].Stop();
                }
            }
        }

        // This goes negative only once the total is used up; for example, a 180 s total reads -1
        // after 181 s of running.
        if (MyTime() < 0)
        {
            GlobalManager.Finish("TIMEOUT LOSE");
        }
    }

    public void StartClock()
    {
        if (!init)
        {
            init = true;   
        }
    }

    public static void RestartMyTime()
    {
        if (GlobalManager.GameSt == GlobalManager.State.STM)
        {
            time[0].Start();
        }
    }

    public static int MyTime()
    {
        return ColorTime(0);
    }

    public static int UseTime(int color)
    {
        if (GlobalManager.GameSt != GlobalManager.State.STM &&
            GlobalManager.GameSt != GlobalManager.State.WAIT)
        {
            throw new System.Exception();
        }

        return fixTime[color] - ColorTime(color);
    }

    /// <summary>
    /// Sets the opponent's total to t and resets its stopwatch, which also stops it, so the clock
    /// reads exactly t until Update starts it again; nothing happens when the shown value is
    /// already t.
    /// </summary>
    public static void ModifyHisTime(int t)
    {
        if (preTime[1] != t)
        {
            // 更新する
            totalTime[1] = t;
            time[1].Reset();
            fixTime[1] = preTime[1] = ColorTime(1);
        }
    }

    static int ColorTime(int color)
    {
        long sec = time[color].ElapsedMilliseconds / 1000;
        // A negative elapsed time on clock 0 is logged, and the clock is rebased on preTime[0]
        // while keeping its running state, so this call returns preTime[0].
        if (sec < 0 && color == 0)
        {
            GameObject loggingSystem = GameObject.Find("LoggingSystem");
	        if(loggingSystem != null)
	        {
		        loggingSystem.GetComponent<MyLoggingSystem>().AddEvent("TimeIsInvalid");
	        }
            fixTime[0] = totalTime[0] = preTime[0];
            bool isRunning = time[0].IsRunning;
            time[0].Reset();
            if (isRunning)
            {
                time[0].Start();
            }
            sec = 0;
        }
        // Elapsed milliseconds are floored to whole seconds; for example, a total of 600 and
        // 12,900 ms give 600 - 12 = 588.
        return totalTime[color] - (int)sec;
    }
}
