// The host's part: starts at the Opening scene, runs frames in real time and takes the user's commands on
// standard input, printing what the device shows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--local") Host.PointAtThisMachine(args.Length > i + 1 && !args[i + 1].StartsWith("--") ? args[++i] : "127.0.0.1");
        var host = new Host();
        host.Start();
        var lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        var clock = Stopwatch.StartNew();
        double next = 0, last = 0;
        while (true)
        {
            if (host.Idle && lines.TryTake(out string line))
            {
                Runtime.Print("> " + line);
                if (!host.Command(line)) break;
            }
            else if (host.Idle && lines.IsCompleted) break;
            next += FrameTime;
            double wait = next - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            double now = clock.Elapsed.TotalSeconds;
            host.Frame((float)(now - last));
            last = now;
        }
        host.Quit();
        return 0;
    }
}

/// <summary>What Unity and the device do for the scripts: frames, taps, buttons, web view messages, dialog answers.</summary>
public class Host
{
    float waitUntil;
    int releaseIn;

    public bool Idle { get { return Time.time >= waitUntil && releaseIn == 0 && Runtime.SceneStarted; } }

    /// <summary>Points the client's servers at this machine's stand-ins (match 3001, web 3080), in PlayerPrefs.</summary>
    public static void PointAtThisMachine(string address, int matchPort = 3001, int webPort = 3080)
    {
        PlayerPrefs.SetString("GoldenHost", address);
        PlayerPrefs.SetInt("GoldenPort", matchPort);
        PlayerPrefs.SetString("ApiDomain", address + ":" + webPort);
        PlayerPrefs.SetString("KansenURL", "http://" + address + ":" + webPort);
        PlayerPrefs.SetString("ImagesURL", "http://" + address + ":" + webPort);
        PlayerPrefs.SetString("SoundURL", "http://" + address + ":" + webPort);
    }

    public void Start()
    {
        Scenes.Install();
        Runtime.LoadLevelNow("Opening");
    }

    public void Frame(float deltaTime)
    {
        if (releaseIn > 0 && --releaseIn == 0) { Input.Release(0); Input.ReleaseKey(KeyCode.Escape); Input.ReleaseKey(KeyCode.Menu); }
        Runtime.Frame(deltaTime);
    }

    /// <summary>Runs frames for a number of seconds of game time at once (tests).</summary>
    public void Run(float seconds, float deltaTime = Program.FrameTime)
    {
        for (float t = 0; t < seconds || !Idle; t += deltaTime) Frame(deltaTime);
    }

    public void Quit()
    {
        foreach (var go in Runtime.Objects.ToList())
            foreach (var mb in go.GetComponents<MonoBehaviour>()) mb.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Takes one command; false on quit.</summary>
    public bool Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                case "wait": waitUntil = Time.time + float.Parse(words[1]); break;
                case "tap": Tap(float.Parse(words[1]), float.Parse(words[2])); break;
                case "key": Input.PressKey(Enum.Parse<KeyCode>(words[1], true)); releaseIn = 4; break;
                case "press": Press(words[1], words.Length > 2 ? words[2] : null, words.Length > 3 ? string.Join(" ", words.Skip(3)) : null); break;
                case "web": WebMediator.Post(words[1], words.Skip(2).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? Uri.UnescapeDataString(a[1].Replace('+', ' ')) : string.Empty)); break;
                case "answer": Answer(words[1]); break;
                case "pause": Broadcast("OnApplicationPause", words.Length < 2 || words[1] != "off"); break;
                case "show": Show(words.Length > 1 ? words[1] : string.Empty); break;
                default: Runtime.Print("? commands: wait s | tap x y | key escape|menu | press object [method [arg]] | web path key=value... | answer n | pause [off] | show [prefix] | quit"); break;
            }
        }
        catch (Exception e) { Runtime.Print("? " + e.Message); }
        return true;
    }

    /// <summary>A finger on the game view at a fraction of its width and height (from the bottom left).</summary>
    public void Tap(float x, float y)
    {
        Input.Press(new Vector3(ChangeCameraSize.widthMargin + x * ChangeCameraSize.gameViewWidth, ChangeCameraSize.heightMargin + y * ChangeCameraSize.gameViewHeight, 0));
        releaseIn = 1;
    }

    /// <summary>A button: an EZ GUI button is pressed with the finger, any other takes the button's message.</summary>
    public void Press(string name, string method, string arg)
    {
        var go = GameObject.Find(name) ?? throw new ArgumentException("no object " + name);
        var button = go.GetComponent<UIButton>();
        if (method == null && button != null) button.Press();
        else if (arg == null) go.SendMessage(method);
        else go.SendMessage(method, arg);
    }

    /// <summary>The user answers the device's dialog (0 cancel, 1 OK); the device sends it to Global.</summary>
    public void Answer(string n)
    {
        var global = GameObject.Find("Global") ?? throw new InvalidOperationException("no Global");
        global.SendMessage("SetStatus", n);
    }

    static void Broadcast(string method, object arg)
    {
        foreach (var go in Runtime.Objects.ToList())
            foreach (var mb in go.GetComponents<MonoBehaviour>()) mb.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>What the screen shows: each object with its position and texts; hidden ones are marked.</summary>
    public static void Show(string prefix)
    {
        Runtime.Print("[screen] " + Application.loadedLevelName);
        foreach (var go in Runtime.Objects.Where(g => g.activeInHierarchy && g.name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
        {
            var r = go.GetComponent<Renderer>();
            var texts = go.GetComponents<SpriteText>().Select(s => s.Text).Concat(go.GetComponents<UILabel>().Select(l => l.text)).Where(t => !string.IsNullOrEmpty(t));
            Runtime.Print("  " + go.name + " " + go.transform.position + (r != null && !r.enabled ? " hidden" : string.Empty)
                + (r != null && r.material.mainTexture != null ? " texture=" + r.material.mainTexture.name : string.Empty)
                + string.Concat(texts.Select(t => " \"" + t + "\"")));
        }
        foreach (var label in GUI.Labels) Runtime.Print("  gui " + label);
    }
}
