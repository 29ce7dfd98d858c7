// Stand-in for the device's web view plug-in (WebMediator): prints what it loads; the host passes on a page's messages.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebMediator : MonoBehaviour
{
    public class WebMediatorMessage
    {
        public string path;
        public Hashtable args = new Hashtable();
    }

    static readonly Queue<WebMediatorMessage> messages = new Queue<WebMediatorMessage>();
    static readonly Stack<string> history = new Stack<string>();
    static bool visible;
    /// <summary>The device's product name: one that no bonus lists (only a test's own assignment changes it).</summary>
    public static string ProductName = "STANDIN01";
    public static string Url { get { return history.Count > 0 ? history.Peek() : string.Empty; } }

    public static void LoadUrl(string url)
    {
        history.Push(url);
        if (url != "about:blank") Runtime.Print("[web] load " + url);
    }
    public static void SetMargin(int left, int top, int right, int bottom) { }
    public static void Show() { visible = true; Runtime.Print("[web] show"); }
    public static void Hide() { visible = false; Runtime.Print("[web] hide"); }
    public static bool IsVisible() { return visible; }
    public static void GoBack()
    {
        if (history.Count > 1) history.Pop();
        Runtime.Print("[web] back to " + Url);
    }
    public static WebMediatorMessage PollMessage() { return messages.Count > 0 ? messages.Dequeue() : null; }
    /// <summary>A page sends a message (the host passes it on).</summary>
    public static void Post(string path, IDictionary<string, string> args)
    {
        var m = new WebMediatorMessage { path = path };
        foreach (var a in args) m.args[a.Key] = a.Value;
        messages.Enqueue(m);
    }
    public static string GetUuid() { return "00000000-stand-in-0000-device"; }
    public static string GetProductName() { return ProductName; }
    public static void Reset() { messages.Clear(); history.Clear(); visible = false; }
}
