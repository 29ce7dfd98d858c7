/*
 * Runs the opening scene: on start it clears practice and game state, shows a native dialog for
 * each failure flag MyTcpip left behind, and pings the server to reconnect. Each frame it either
 * shows one queued alert or polls one server line. It also watches the native answer to the
 * too-many prompt and moves to the Setting scene once the native side allows a game.
 */
using UnityEngine;
using System.Net.Sockets;

public class Opening : MonoBehaviour
{
    private bool tooManyAlert;
    private bool sendNewsFlag = false;

    void Start()
    {
        if (GlobalManager.OpenWindow)
        {
            Native.ShowGameResultInfo();
        }
        PracticeSetting.PracticeMode = false;
        GlobalManager.OpenWindow = false;
        BGM.Stop();
        MyTcpip.Init();
        if (MyTcpip.TooMany)
        {
            tooManyAlert = true;
            MyTcpip.TooMany = false;
            Native.TooManyAlert();
        }
        if (MyTcpip.NetworkError)
        {
            MyTcpip.NetworkError = false;
            Native.NetworkError();
        }
        if (MyTcpip.GoStore)
        {
            MyTcpip.GoStore = false;
            Native.GoStore();
        }
        if (MyTcpip.Maintenace)
        {
            MyTcpip.Maintenace = false;
            Native.Maintenance();
        }
        if (MyTcpip.LoginInvalid)
        {
            MyTcpip.LoginInvalid = false;
            Native.ShowLoginWindow();
        }
        MyTcpip.Send("PING");
    }

    void Update()
    {
        if (MyTcpip.AlertQueue.Count > 0)
        {
            string title = MyTcpip.AlertQueue.Dequeue();
            // MyTcpip queues alerts as title-message pairs, so two dequeues read one alert.
            string message = MyTcpip.AlertQueue.Dequeue();
            Native.Alert(title, message);
        }
        else
        {
            string packet;
            // The result is ignored; polling still runs MyTcpip's handlers for news, alerts,
            // friend counts and scene changes.
            MyTcpip.TryGet(out packet);
            if (tooManyAlert)
            {
                // -1 keeps waiting for an answer, 0 stops watching, and 1 also calls OnMoney on
                // the object tagged Native.
                switch (Native.GetStatus())
                {
                    case -1:
                        break;
                    case 0:
                        tooManyAlert = false;
                        break;
                    case 1:
                        tooManyAlert = false;
                        GameObject.FindGameObjectWithTag("Native").GetComponent<Native>().OnMoney();
                        break;
                }
            }
            if (Native.CanLoadShogi())
            {
                Native.SetDuelStart(false);
                if (Native.MyName() != null)
                {
                    Application.LoadLevel("Setting");
                }
                else
                {
                    Native.ShowLoginWindow();
                }
            }
        }
    }
}
