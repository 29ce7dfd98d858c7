// Stand-in for the Unity engine (UnityEngine): the object model and the player loop the scripts run in.
// Not the engine: no rendering or physics. The host program builds scenes, feeds input and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the host provides and sees: output lines, scene building, frames.</summary>
    public static class Runtime
    {
        /// <summary>Every line the device shows (logs, dialogs, sounds, pages, scene loads).</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>Builds a scene's objects; given the scene name as the scripts asked for it, returns the canonical name.</summary>
        public static Func<string, string> SceneBuilder = name => name;
        /// <summary>Makes the blank placeholder for a Resources path no file stands for.</summary>
        public static Func<string, Type, Object> Placeholder;
        /// <summary>Folder of real resource files (text assets).</summary>
        public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Action> endOfFrame = new List<Action>();
        static string pendingLevel;
        static bool loading;

        public static void Print(string line) { lock (Output) Output(line); }

        /// <summary>False from a level's request until the new scene has run its first frame: no input reaches a scene before it.</summary>
        public static bool SceneStarted { get { return pendingLevel == null && !loading; } }

        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        /// <summary>Clears every object and static state of the stand-in (between tests).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) go.DestroyNow();
            objects.Clear();
            pendingLevel = null;
            loading = false;
            Application.loadedLevelName = string.Empty;
            Input.Reset();
            Time.deltaTime = 0;
        }

        public static void LoadLevel(string name) { pendingLevel = name; }

        /// <summary>Loads a level now: all but the objects kept by DontDestroyOnLoad go, the host builds the new ones.</summary>
        public static void LoadLevelNow(string name)
        {
            pendingLevel = null;
            loading = true;
            foreach (var go in objects.ToList())
                if (!go.keep && go.transform.parent == null) go.DestroyNow();
            string canonical = SceneBuilder(name) ?? name;
            Application.loadedLevelName = canonical;
            Application.loadedLevel++;
            Print("[scene] " + canonical);
            foreach (var go in objects.ToList())
                if (go.keep) foreach (var mb in go.Components.OfType<MonoBehaviour>().ToList()) Call(mb, "OnLevelWasLoaded", Application.loadedLevel);
        }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, renderers' visibility messages, OnGUI, delayed work.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var mb in Behaviours()) if (!mb.started) { mb.started = true; Call(mb, "Start"); }
            loading = false;
            foreach (var mb in Behaviours()) if (mb.started) Call(mb, "Update");
            foreach (var mb in Behaviours()) mb.RunScheduled();
            foreach (var mb in Behaviours()) if (mb.started) Call(mb, "LateUpdate");
            foreach (var r in objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.Components.OfType<Renderer>()).ToList())
                if (r.isVisible != r.wasVisible) { r.wasVisible = r.isVisible; r.gameObject.SendMessage(r.wasVisible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver); }
            GUI.BeginFrame();
            foreach (var mb in Behaviours()) if (mb.started) Call(mb, "OnGUI");
            Input.EndFrame();
            foreach (var a in endOfFrame.ToList()) { endOfFrame.Remove(a); Guard(a); }
            foreach (var go in objects.ToList()) go.CheckDelayedDestroy();
            objects.RemoveAll(o => o.destroyed);
            if (pendingLevel != null) LoadLevelNow(pendingLevel);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.Components.OfType<MonoBehaviour>())
                .Where(m => m.enabled && !m.destroyed).ToList();
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
        }

        static MethodInfo Find(Type t, string method, int args)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Calls a magic method by name, with or without its one argument, logging an exception as Unity does.</summary>
        internal static object Call(Component c, string method, object arg = null, bool withArg = true)
        {
            MethodInfo m = withArg ? Find(c.GetType(), method, 1) : null;
            object[] args = null;
            if (m != null) args = new[] { arg };
            else m = Find(c.GetType(), method, 0);
            if (m == null) return null;
            object result = null;
            Guard(() =>
            {
                result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine, method);
            });
            return result;
        }

        internal static bool Has(Component c, string method) { return Find(c.GetType(), method, 1) != null || Find(c.GetType(), method, 0) != null; }
    }
}
