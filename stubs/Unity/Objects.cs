// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal bool destroyed;
        float destroyAt = -1;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && this == null; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Uses the type's short name, while Unity's text gives the namespace-qualified type, such
        /// as UnityEngine.GameObject.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        /// <summary>
        /// Unity refuses to destroy a Transform and logs an error; here a Transform is destroyed
        /// like any component and dropped from its object's component list.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (t > 0) { obj.destroyAt = Time.time + t; if (obj is GameObject g) g.delayed = true; return; }
            Runtime.endOfFrame.Add(() => obj.DestroyNow());
        }
        public static void DestroyImmediate(Object obj) { if (!ReferenceEquals(obj, null)) obj.DestroyNow(); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }
        internal virtual void DestroyNow() { destroyed = true; }
        internal bool DueToDestroy { get { return destroyAt >= 0 && Time.time >= destroyAt; } }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return go.Clone(null);
            if (original is Component c) { var copy = c.gameObject.Clone(null); return copy.GetComponent(c.GetType()); }
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var clone = (Object)original.MemberwiseClone(); clone.name = original.name + "(Clone)"; return clone;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var o = Instantiate(original);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return Runtime.Objects.Where(g => g.activeInHierarchy).ToArray();
            return Runtime.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).Cast<Object>().ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool keep, delayed, asset;
        bool activeSelfValue = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true) { }
        GameObject(string name, bool register)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            Components.Add(transform);
            if (register) Runtime.objects.Add(this);
        }

        /// <summary>Makes this object an asset (a prefab): out of the scene, never awake, only a template for Instantiate.</summary>
        public GameObject MakePrefab() { asset = true; Runtime.objects.Remove(this); foreach (Transform c in transform) c.gameObject.MakePrefab(); return this; }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return !asset && !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (!was && activeInHierarchy) Activate();
            else if (was && !activeInHierarchy) Deactivate();
        }
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform c in transform) c.gameObject.SetActiveRecursively(state);
            SetActive(state);
        }
        internal void Activate()
        {
            if (!activeInHierarchy) return;
            foreach (var c in Components.ToList()) c.Wake();
            foreach (Transform child in transform) child.gameObject.Activate();
        }
        void Deactivate()
        {
            foreach (var mb in Components.OfType<MonoBehaviour>().ToList()) if (mb.enabled && mb.awoken) Runtime.Call(mb, "OnDisable");
            foreach (Transform child in transform) if (child.gameObject.activeSelf) child.gameObject.Deactivate();
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            Components.Add(c);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            if (activeInHierarchy) c.Wake();
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { return AddComponent(FindType(className)); }
        internal static Type FindType(string className)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .First(t => t.Name == className && typeof(Component).IsAssignableFrom(t));
        }

        public Component GetComponent(Type type) { return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return Components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeSelf) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform c in transform) c.gameObject.Collect(list, includeInactive);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }
        void SendMessage(string methodName, object value, SendMessageOptions options, bool withArg)
        {
            bool received = false;
            foreach (var mb in Components.OfType<MonoBehaviour>().ToList())
                if (Runtime.Has(mb, methodName)) { received = true; Runtime.Call(mb, methodName, value, withArg); }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public static GameObject Find(string name)
        {
            // Unity treats a slash as a path through the hierarchy; here any name containing a
            // slash finds nothing.
            if (name.Contains("/")) return null;
            return Runtime.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        /// <summary>
        /// A tag no active object carries gives null here; Unity throws when the tag is not defined
        /// in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Runtime.Objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }

        internal void CheckDelayedDestroy()
        {
            if (destroyed) return;
            if (delayed && DueToDestroy) { DestroyNow(); return; }
            foreach (var c in Components.ToList()) if (c.DueToDestroy) c.DestroyNow();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Children.ToList()) child.gameObject.DestroyNow();
            var parts = Components.Where(c => !(c is Transform)).ToList();
            foreach (var c in parts) c.CallOnDestroy(); // each OnDestroy runs while all the components are still there
            foreach (var c in parts) c.DestroyNow();
            base.DestroyNow();
            transform.destroyed = true;
            if (transform.parent != null) transform.parent.Children.Remove(transform);
        }

        /// <summary>Copies this object and its children into the scene; serialized fields are copied, references inside the copy point into the copy.</summary>
        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = CloneTree(parent, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
            copy.Activate();
            return copy;
        }
        GameObject CloneTree(Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(parent == null ? name + "(Clone)" : name, false);
            copy.tag = tag; copy.activeSelfValue = activeSelfValue;
            Runtime.objects.Add(copy);
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyFrom(transform);
            if (parent != null) copy.transform.SetParentRaw(parent);
            foreach (var c in Components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var componentCopy = (Component)Activator.CreateInstance(c.GetType(), true);
                componentCopy.Attach(copy);
                copy.Components.Add(componentCopy);
                map[c] = componentCopy;
            }
            foreach (Transform child in transform.Children.ToList()) child.gameObject.CloneTree(copy.transform, map);
            return copy;
        }
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity instantiates only fields of serializable types and gives the copy its
                    // own arrays, lists and nested serializable objects; here every field passing
                    // these tests is copied, and apart from objects inside the cloned tree and
                    // materials the copy keeps the original's reference, so arrays, lists and
                    // dictionaries are shared between original and clone.
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Object).Assembly)) continue;
                    object v = f.GetValue(src);
                    if (v != null && map.TryGetValue(v, out object mapped)) v = mapped;
                    else if (v is Material m) v = new Material(m);
                    f.SetValue(dst, v);
                }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        internal virtual void Attach(GameObject g) { go = g; }
        internal virtual void Wake() { }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public AudioSource audio { get { return go.audio; } }
        bool destroyCalled;
        internal void CallOnDestroy()
        {
            if (destroyed || destroyCalled || !(this is MonoBehaviour mb && mb.awoken)) return;
            destroyCalled = true;
            if (mb.enabled && go.activeInHierarchy) Runtime.Call(mb, "OnDisable");
            Runtime.Call(mb, "OnDestroy");
        }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            CallOnDestroy();
            base.DestroyNow();
            go.Components.Remove(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        Transform parentValue;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        internal void CopyFrom(Transform t) { localPosition = t.localPosition; localScale = t.localScale; localRotation = t.localRotation; }
        internal void SetParentRaw(Transform p) { parentValue = p; p.Children.Add(this); }

        public Transform parent
        {
            get { return parentValue; }
            set
            {
                Vector3 world = position;
                if (parentValue != null) parentValue.Children.Remove(this);
                parentValue = value;
                if (value != null) value.Children.Add(this);
                position = world;
            }
        }
        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public Vector3 position
        {
            // Only parent positions are added up: unlike Unity, parent rotation and scale never
            // move a child's world position.
            get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
            set { localPosition = parentValue == null ? value : value - parentValue.position; }
        }
        /// <summary>
        /// Returns the local rotation even under a rotated parent, while Unity's rotation combines
        /// the parents' rotations.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public void DetachChildren() { foreach (var c in Children.ToList()) c.parent = null; }
        public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb && awoken && go.activeInHierarchy) Runtime.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string name;
        internal bool done;
        internal object waitingOn;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        readonly List<Coroutine> coroutines = new List<Coroutine>();
        readonly List<(string method, float at, float repeat)> invokes = new List<(string, float, float)>();

        internal override void Wake()
        {
            if (awoken) { if (enabled) Runtime.Call(this, "OnEnable"); return; }
            awoken = true;
            Runtime.Call(this, "Awake");
            if (enabled && !destroyed && go.activeInHierarchy) Runtime.Call(this, "OnEnable");
        }

        public void Invoke(string methodName, float time) { invokes.Add((methodName, Time.time + time, -1)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add((methodName, Time.time + time, repeatRate)); }

        /// <summary>
        /// In Unity StartCoroutine(IEnumerator) is public; here it is internal, so scripts can
        /// start coroutines only by method name.
        /// </summary>
        internal Coroutine StartCoroutine(IEnumerator routine, string name)
        {
            var co = new Coroutine { name = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine, methodName);
        }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.name == methodName)) c.done = true; coroutines.RemoveAll(c => c.name == methodName); }

        public static void print(object message) { Debug.Log(message); }

        internal void RunScheduled()
        {
            foreach (var i in invokes.ToList())
            {
                if (destroyed || !invokes.Contains(i) || Time.time < i.at) continue;
                invokes.Remove(i);
                if (i.repeat >= 0) invokes.Add((i.method, i.at + Math.Max(i.repeat, 0.0001f), i.repeat));
                Runtime.Call(this, i.method, null, false);
            }
            foreach (var co in coroutines.ToList()) if (!destroyed && !co.done) Step(co);
        }

        static bool Waiting(object w)
        {
            if (w is WaitForSeconds ws) return Time.time < ws.until;
            if (w is WWW www) return !www.isDone;
            if (w is Coroutine c) return !c.done;
            return false;
        }

        void Step(Coroutine co)
        {
            if (co.waitingOn != null && Waiting(co.waitingOn)) return;
            co.waitingOn = null;
            Runtime.Guard(() =>
            {
                while (co.stack.Count > 0)
                {
                    var top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                    if (y is WaitForSeconds ws && ws.until < 0) ws.until = Time.time + ws.seconds;
                    co.waitingOn = y;
                    return;
                }
                co.done = true;
            });
            if (co.stack.Count == 0 || co.done && co.waitingOn == null) { co.done = true; coroutines.Remove(co); }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds, until = -1;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public Type type; }
}
