// Stand-in for the Unity engine (UnityEngine): renderers, meshes, materials, textures, sound, cameras, colliders, WWW.
// Nothing is drawn or heard: a sound that plays is printed, art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool enabledValue = true;
        Material materialValue;
        internal bool wasVisible;
        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
        public Material material { get { return materialValue ?? (materialValue = new Material((Shader)null)); } set { materialValue = value; } }
        /// <summary>The stand-in keeps no per-renderer copies: the shared material is the material.</summary>
        public Material sharedMaterial { get { return material; } }
        /// <summary>
        /// Unity reports whether any camera renders the object; here only the main camera's
        /// rectangle test in InView counts, and it passes when there is no main camera.
        /// </summary>
        public bool isVisible { get { return enabled && go.activeInHierarchy && Camera.InView(transform.position); } }
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public void Optimize() { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a shader with that name; Unity returns null when no shader is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; colors = new Dictionary<string, Color>(source.colors); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string property, Color value) { colors[property] = value; }
        public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : Color.white; }
    }

    public class Texture : Object { public int width = 1, height = 1; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>A blank sound of a given length.</summary>
    public class AudioClip : Object
    {
        public float length = 1f;
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
    }

    public class AudioSource : Behaviour
    {
        float startedAt = -1, pausedAt = -1;
        public AudioClip clip;
        /// <summary>
        /// Pitch changes nothing here: time and the end of the clip run at normal speed, unlike
        /// Unity, where pitch speeds playback up or slows it down.
        /// </summary>
        public float volume = 1, pitch = 1;
        public bool loop, playOnAwake = true;
        internal override void Wake() { if (playOnAwake && clip != null) Play(); }
        public void Play()
        {
            if (pausedAt >= 0) { startedAt = Time.time - pausedAt; pausedAt = -1; return; }
            startedAt = Time.time;
            Runtime.Print("[sound] " + (clip != null ? clip.name : "(none)") + (loop ? " (loop)" : string.Empty));
        }
        public void Stop() { startedAt = -1; pausedAt = -1; }
        public void Pause() { if (isPlaying) pausedAt = time; }
        public bool isPlaying
        {
            get { return startedAt >= 0 && pausedAt < 0 && (loop || clip == null || Time.time - startedAt < clip.length); }
        }
        public float time
        {
            get { if (startedAt < 0) return 0; float t = pausedAt >= 0 ? pausedAt : Time.time - startedAt; return loop && clip != null && clip.length > 0 ? t % clip.length : t; }
            set { if (startedAt >= 0) startedAt = Time.time - value; }
        }
    }

    public class Camera : Behaviour
    {
        public float far = 1000, orthographicSize = 5, aspect = 2f / 3f;
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main { get { return Runtime.Objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }
        public static Camera mainCamera { get { return main; } }
        /// <summary>
        /// Ignores the screen point and always casts straight down from the camera position,
        /// whereas Unity casts through that point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(transform.position, Vector3.down); }
        /// <summary>Whether a point on the board plane lies in the view (orthographic, looking down).</summary>
        internal static bool InView(Vector3 p)
        {
            var c = main;
            if (c == null) return true;
            float h = c.orthographicSize, w = h * c.aspect;
            Vector3 d = p - c.transform.position;
            return Math.Abs(d.x) <= w + 1 && Math.Abs(d.z) <= h + 1;
        }
    }

    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
    }

    /// <summary>A real HTTP request, done in the background.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] body;
        string errorValue;
        public string url { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) errorValue = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { errorValue = e.GetBaseException().Message; }
            });
        }
        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return isDone ? errorValue : null; } }
        public byte[] bytes { get { return isDone && body != null ? body : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Unlike Unity, the downloaded bytes are never decoded: this texture is a blank 1 by 1,
        /// and GetAudioClip gives a blank one-second clip.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(1, 1) { name = url.Substring(url.LastIndexOf('/') + 1) }; } }
        public AudioClip GetAudioClip(bool threeD) { return AudioClip.Create(url.Substring(url.LastIndexOf('/') + 1), 1f); }
        public void Dispose() { }
        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
    }
}
