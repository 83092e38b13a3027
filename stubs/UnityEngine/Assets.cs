// Stand-in for Unity's asset and rendering types (Texture, Sprite, Material, Shader, TextAsset, Resources, AssetBundle,
// Renderer, Camera, Animator, ParticleSystem, Canvas), which are not available here: plain data holders, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, ETC2_RGBA8 = 47, ASTC_6x6 = 50 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public abstract class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }
        /// <summary>
        /// Each access builds a new 4×4 texture whose pixels start as default Color32, which is
        /// zero, so both are transparent black; Unity gives a shared texture that is white or
        /// black.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
        Color32[] Pixels => pixels ??= new Color32[width * height];
        /// <summary>
        /// Any non-empty data gives true here, and a PNG only sets the size and resets the pixels
        /// to zeros; Unity decodes the image and returns false for data it can't decode.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // PNG header carries the size; other formats keep the current size.
            if (data == null || data.Length == 0) return false;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                pixels = null;
            }
            return true;
        }
        public void SetPixel(int x, int y, Color c) => Pixels[y * width + x] = c;
        public Color GetPixel(int x, int y) => Pixels[y * width + x];
        public void SetPixels(Color[] c) { for (int i = 0; i < c.Length && i < Pixels.Length; i++) pixels[i] = c[i]; }
        public Color[] GetPixels() => Array.ConvertAll(Pixels, p => (Color)p);
        public void SetPixels32(Color32[] c) => pixels = (Color32[])c.Clone();
        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public byte[] EncodeToPNG() => new byte[0];
        public bool Resize(int w, int h) { width = w; height = h; pixels = null; return true; }
    }
    public sealed class RenderTexture : Texture { public RenderTexture(int w, int h, int depth) { width = w; height = h; } }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Vector4 border { get; private set; }
        public Sprite() { texture = new Texture2D(1, 1); rect = new Rect(0, 0, 1, 1); }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Rect textureRect => rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>
        /// Any name gives a new shader here, where Unity gives null for a shader it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { lock (ids) { if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1; return id; } }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; props = new Dictionary<int, object>(source.props); }
        Material() { }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        T Get<T>(int id, T def) => props.TryGetValue(id, out var v) && v is T t ? t : def;
        public void SetColor(int id, Color c) => props[id] = c;
        public void SetColor(string n, Color c) => SetColor(Shader.PropertyToID(n), c);
        public Color GetColor(int id) => Get(id, Color.white);
        public Color GetColor(string n) => GetColor(Shader.PropertyToID(n));
        public void SetFloat(int id, float v) => props[id] = v;
        public void SetFloat(string n, float v) => SetFloat(Shader.PropertyToID(n), v);
        public float GetFloat(int id) => Get(id, 0f);
        public float GetFloat(string n) => GetFloat(Shader.PropertyToID(n));
        public void SetInt(string n, int v) => props[Shader.PropertyToID(n)] = v;
        public void SetTexture(string n, Texture t) => props[Shader.PropertyToID(n)] = t;
        public Texture GetTexture(string n) => Get<Texture>(Shader.PropertyToID(n), null);
        public void SetVector(string n, Vector4 v) => props[Shader.PropertyToID(n)] = v;
        /// <summary>
        /// This is true only for properties set on this material; Unity asks the shader, so a
        /// property the shader has but nobody set is missing here.
        /// </summary>
        public bool HasProperty(string n) => props.ContainsKey(Shader.PropertyToID(n));
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }
    /// <summary>
    /// The clip length is fixed at zero here, as is AnimationClip's below; Unity gives the clip's
    /// duration in seconds.
    /// </summary>
    public sealed class AudioClip : Object { public float length => 0f; }
    public sealed class Font : Object { }
    public sealed class Mesh : Object { }
    public class RuntimeAnimatorController : Object { }
    public sealed class AnimationClip : Object { public float length => 0f; }

    public static class Resources
    {
        static readonly string[] exts = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".yaml" };
        static Object Find(string path, Type type)
        {
            if (EngineHost.Prefabs.TryGetValue(path, out var prefab))
                return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            var root = EngineHost.ResourcesPath;
            if (root != null && (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type)))
                foreach (var e in exts)
                {
                    var f = Path.Combine(root, path + e);
                    if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
                }
            // Missing art is blank: an untyped load under Texture/ (where the game keeps its textures) gives a texture.
            if (type == typeof(Object)) type = path.StartsWith("Texture/") ? typeof(Texture2D) : typeof(GameObject);
            // Where Unity returns null for a path it can't find, this stub falls through to
            // Placeholders.Make.
            return Placeholders.Make(type, Path.GetFileName(path), 0);
        }
        public static Object Load(string path) => Find(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => Find(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => Find(path, typeof(T)) as T;
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { result = Load(path) };
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { result = Load<T>(path) };
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { result = Load(path, type) };
        public static void UnloadAsset(Object o) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        internal byte[] bytes;
        internal AssetBundle(string name, byte[] bytes) { this.name = name; this.bytes = bytes; loaded.Add(this); }
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle(Path.GetFileName(path), File.ReadAllBytes(path)) : null;
        /// <summary>
        /// Any bytes give a bundle here; Unity gives null for data that is no asset bundle or for a
        /// bundle that is already loaded.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) => new AssetBundle("", binary);
        public static AssetBundle[] GetAllLoadedAssetBundles() => loaded.ToArray();
        // The game loads untyped only from its texture bundles: a blank texture, as missing art.
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Texture2D));
        /// <summary>
        /// Any name gives a placeholder here, where Unity gives null for an asset the bundle lacks.
        /// </summary>
        public Object LoadAsset(string name, Type type) => Placeholders.Make(type, Path.GetFileNameWithoutExtension(name), 0);
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest { result = LoadAsset<T>(name) };
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { result = LoadAsset(name, type) };
        public string[] GetAllAssetNames() => new string[0];
        public bool Contains(string name) => false;
        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); destroyed = true; }
    }
    public class AssetBundleRequest : ResourceRequest { public Object[] allAssets => new[] { asset }; }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// material and sharedMaterial are one object here; Unity's material getter clones the
        /// shared material for this renderer on first use.
        /// </summary>
        public Material material { get => mat ??= new Material((Shader)null); set => mat = value; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => new[] { material }; set => mat = value.Length > 0 ? value[0] : null; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size;
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } }
    public class TextMesh : Component { public string text; public Color color = Color.white; public int fontSize; }
    /// <summary>
    /// Here Play leaves isPlaying true until Stop, and PlayOneShot does nothing; in Unity isPlaying
    /// is read-only and tracks playback.
    /// </summary>
    public class AudioSource : Behaviour { public AudioClip clip; public float volume = 1; public bool loop, isPlaying; public void Play() { isPlaying = true; } public void Stop() { isPlaying = false; } public void PlayOneShot(AudioClip c) { } }
    public class AudioListener : Behaviour { public static float volume { get; set; } = 1; }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public bool orthographic;
        public Rect rect = new Rect(0, 0, 1, 1);
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        /// <summary>
        /// Falls back to any camera when none is enabled and tagged MainCamera, where Unity gives
        /// null.
        /// </summary>
        public static Camera main { get { foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return FindObjectOfType<Camera>(); } }
        public static Camera current => main;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;
        // A simple orthographic mapping: the view is orthographicSize*2 world units tall, centred on the camera.
        float Scale => Screen.height / (orthographicSize * 2f);
        /// <summary>
        /// Camera rotation, rect, fieldOfView and orthographic are ignored. Example:
        /// orthographicSize 5 on a screen 1080 high gives a Scale of 108, so a point 2 units right
        /// of the camera lands 216 pixels right of the centre.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { var c = transform.position; return new Vector3((p.x - c.x) * Scale + Screen.width / 2f, (p.y - c.y) * Scale + Screen.height / 2f, p.z - c.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { var c = transform.position; return new Vector3((p.x - Screen.width / 2f) / Scale + c.x, (p.y - Screen.height / 2f) / Scale + c.y, p.z + c.z); }
        public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), transform.forward);
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        public float normalizedTime { get; internal set; }
        public int fullPathHash => hash;
        public int shortNameHash => hash;
        public int nameHash => hash;
        public float length => 0f;
        public float speed => 1f;
        public bool loop => false;
        public bool IsName(string name) => Animator.StringToHash(name) == hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == hash;
        public bool IsTag(string tag) => false;
    }
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int state;
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public bool applyRootMotion;
        public bool isInitialized => true;
        public string LastPlayed { get; private set; }
        /// <summary>
        /// This 31-multiplier hash differs from Unity's, so a hash taken from Unity matches no
        /// state or parameter here.
        /// </summary>
        public static int StringToHash(string name) { unchecked { int h = 0; foreach (var ch in name ?? "") h = h * 31 + ch; return h; } }
        public void Play(string stateName) => Play(stateName, -1, 0);
        public void Play(string stateName, int layer, float normalizedTime = 0) { LastPlayed = stateName; state = StringToHash(stateName); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) => state = stateNameHash;
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public void CrossFade(string stateName, float duration, int layer) => Play(stateName);
        public void CrossFadeInFixedTime(string stateName, float duration) => Play(stateName);
        /// <summary>
        /// The trigger stays set until ResetTrigger, as no transition consumes it the way Unity's
        /// do.
        /// </summary>
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters.Remove(StringToHash(name));
        public void SetBool(string name, bool v) => parameters[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => parameters[id] = v;
        public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public void SetInteger(string name, int v) => parameters[StringToHash(name)] = v;
        public int GetInteger(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float v) => parameters[StringToHash(name)] = v;
        public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
        /// <summary>
        /// The state reads as finished at once (normalizedTime 1), and the next-state info repeats
        /// the current one; Unity gives empty next-state info outside a transition.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { hash = state, normalizedTime = 1f };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => new AnimatorStateInfo { hash = state, normalizedTime = 1f };
        public bool IsInTransition(int layer) => false;
        public void Rebind() { }
        public void Update(float deltaTime) { }
    }
    public class Animation : Behaviour { public bool isPlaying => false; public bool Play() => true; public bool Play(string n) => true; public void Stop() { } }

    public class ParticleSystem : Component
    {
        bool playing;
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve(f);
        }
        public class MainModule
        {
            public MinMaxGradient startColor { get; set; } = Color.white;
            public MinMaxCurve startSize { get; set; } = 1f;
            public MinMaxCurve startLifetime { get; set; } = 5f;
            public MinMaxCurve startSpeed { get; set; } = 5f;
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public float simulationSpeed { get; set; } = 1f;
        }
        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
            public MinMaxCurve rateOverTime { get; set; } = 10f;
        }
        readonly MainModule mainModule = new MainModule();
        readonly EmissionModule emissionModule = new EmissionModule();
        public MainModule main => mainModule;
        public EmissionModule emission => emissionModule;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public int particleCount => 0;
        public void Play() => Play(true);
        public void Play(bool withChildren) { playing = true; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.playing = false; }
        /// <summary>
        /// Here a paused system counts as stopped, unlike Unity, where isStopped stays false while
        /// paused.
        /// </summary>
        public void Pause() => playing = false;
        public void Clear() { }
        public void Simulate(float t) { }
        public bool IsAlive() => IsAlive(true);
        /// <summary>
        /// Always false here; Unity reports true while the system plays or still has particles.
        /// </summary>
        public bool IsAlive(bool withChildren) => false;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
        public float scaleFactor = 1, planeDistance = 100;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { var c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { }
    }
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }
    public sealed class CanvasRenderer : Component
    {
        public Color color = Color.white;
        public float alpha = 1;
        public void SetColor(Color c) => color = c;
        public Color GetColor() => color;
        public void SetAlpha(float a) => alpha = a;
        public float GetAlpha() => alpha;
        public bool cull { get; set; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            worldPoint.z = rect.position.z;
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var w);
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p);
            return rect.rect.Contains(p);
        }
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public static GUIContent none => new GUIContent("");
    }
    public class GUIStyle
    {
        public int fontSize;
        public bool wordWrap, richText;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        /// <summary>
        /// Copies only fontSize, wordWrap and alignment; Unity copies the whole style, including
        /// richText and normal.
        /// </summary>
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; wordWrap = other.wordWrap; alignment = other.alignment; }
    }
    public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
    public class GUISkin : Object { public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(); }
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static bool enabled { get; set; } = true;
        public static GUISkin skin { get; } = new GUISkin();
        public static bool Button(Rect position, string text) => Pressed(position, text);
        public static bool Button(Rect position, string text, GUIStyle style) => Pressed(position, text);
        public static bool Button(Rect position, GUIContent content) => Pressed(position, content?.text);
        // A tap the host put on the nth button of a label for the next pass, and how many of that label this pass has drawn.
        internal static (string text, int nth)? tap;
        internal static int seen;
        /// <summary>
        /// Unity gives true on a click; here only a queued tap counts. Example: with tap ("OK", 1),
        /// the first OK button finds seen 0 and gives false, and the second finds 1, gives true and
        /// clears the tap.
        /// </summary>
        static bool Pressed(Rect position, string text)
        {
            if (tap is not (string label, int nth) || text != label || seen++ != nth) return false;
            tap = null;
            return true;
        }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, GUIContent content) { }
        public static string TextField(Rect position, string text) => text;
        public static bool Toggle(Rect position, bool value, string text) => value;
    }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
