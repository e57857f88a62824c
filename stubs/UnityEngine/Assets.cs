// Stand-in for the engine's assets and their loading: Resources reads src/Resources (copied beside the
// program): text as TextAsset, ScriptableObjects and [Serializable] data from JSON, filled field by field
// by their serialized names. Art and sound are blank placeholders. WWW makes a real HTTP POST.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return _bytes; } }
    }

    /// <summary>A blank placeholder for art that the game only shows.</summary>
    public class Texture : Object { public int width = 1; public int height = 1; }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } public Texture2D() { } }
    public class RenderTexture : Texture { }
    public class Font : Object { }
    public class Sprite : Object { public Texture2D texture = new Texture2D(); public Rect rect; }
    public class Mesh : Object { }

    public class AudioClip : Object
    {
        public float length = 1f;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, length = (float)lengthSamples / frequency }; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, whose Shader.Find returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        public Shader shader;
        public int renderQueue = 2000;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; foreach (var kv in source._properties) _properties[kv.Key] = kv.Value; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetFloat(string name, float value) { _properties[name] = value; }
        public float GetFloat(string name) { return _properties.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetColor(string name, Color value) { _properties[name] = value; }
        public Color GetColor(string name) { return _properties.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public void SetTexture(string name, Texture value) { _properties[name] = value; }
        /// <summary>
        /// True only for names set through this material's setters, unlike Unity, which answers
        /// from the properties its shader declares.
        /// </summary>
        public bool HasProperty(string name) { return _properties.ContainsKey(name); }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// material hands back the shared material itself, not a per-renderer copy as Unity makes,
        /// so a change through it reaches every renderer holding that object; materials also
        /// returns the stored array, not a new one.
        /// </summary>
        private Material[] _materials = { new Material((Shader)null) };
        public bool enabled = true;
        /// <summary>
        /// Only enabled and active count here, while Unity's isVisible is true only when some
        /// camera renders the object.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Material material { get { return _materials[0]; } set { _materials[0] = value; } }
        public Material sharedMaterial { get { return _materials[0]; } set { _materials[0] = value; } }
        public Material[] materials { get { return _materials; } set { _materials = value; } }
        public Material[] sharedMaterials { get { return _materials; } set { _materials = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }

    /// <summary>Rendering is not rebuilt: a blit draws nothing.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    /// <summary>Nothing is rendered: a camera holds its view values and maps screen points to rays.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
        /// <summary>
        /// Falls back to any camera when none is tagged MainCamera, unlike Unity, which then
        /// returns null.
        /// </summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Object.FindObjectOfType<Camera>(); } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        /// <summary>
        /// Offsets the camera's position by the screen x and y and points along its forward axis,
        /// with no projection, unlike Unity, which casts the ray through the camera's view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position + new Vector3(position.x, position.y, 0f), transform.forward); }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    /// <summary>Audio output is not rebuilt: a source only holds its clip, volume and playing state.</summary>
    public class AudioSource : Behaviour
    {
        private float _startedAt = -1f;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        /// <summary>
        /// Setting time does nothing here, unlike Unity, where it seeks the playback position.
        /// </summary>
        public float time { get { return isPlaying ? Time.time - _startedAt : 0f; } set { } }
        public bool isPlaying { get { return _startedAt >= 0f && (loop || clip == null || Time.time - _startedAt < clip.length) && !destroyed; } }
        public void Play() { _startedAt = Time.time; }
        /// <summary>
        /// Both delayed forms start at once, ignoring the delay that Unity waits out.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { _startedAt = -1f; }
        /// <summary>
        /// Pause stops outright here, so UnPause restarts from time 0, unlike Unity, which resumes
        /// where it paused.
        /// </summary>
        public void Pause() { _startedAt = -1f; }
        public void UnPause() { Play(); }
        /// <summary>
        /// Both PlayOneShot forms do nothing here, unlike Unity, which plays the clip once through
        /// the source.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public static class Resources
    {
        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            // Art, sound, fonts and materials come back as placeholders even when no file exists,
            // unlike Unity, which returns null for a missing asset.
            if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Font) || type == typeof(Material))
                return Placeholder(type, path);
            if (file == null) return null;
            return LoadFile(file, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            var found = new List<Object>();
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    Object o = LoadFile(file, type);
                    if (o != null) found.Add(o);
                }
            else if (FindFile(path) is string single && LoadFile(single, type) is Object one) found.Add(one);
            return found.ToArray();
        }

        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        private static Object LoadFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            bool json = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(TextAsset) || (type == typeof(Object) && !json))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (!json || !(typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))) return null;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                Type actual = type;
                if (doc.RootElement.TryGetProperty("$type", out JsonElement t)) actual = FindType(t.GetString()) ?? type;
                if (!type.IsAssignableFrom(actual) || !typeof(ScriptableObject).IsAssignableFrom(actual)) return null;
                var so = (ScriptableObject)Activator.CreateInstance(actual, true);
                so.name = name;
                Json.Fill(so, doc.RootElement);
                Engine.Call(so, "Awake");
                Engine.Call(so, "OnEnable");
                return so;
            }
        }

        private static Object Placeholder(Type type, string path)
        {
            var o = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
            o.name = Path.GetFileName(path);
            return o;
        }

        internal static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
        }
    }

    /// <summary>The engine's serialized data from JSON: fields by their names, as the engine's asset loading fills them.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Any type goes through Read here, including ScriptableObject types and top-level arrays,
        /// which Unity's JsonUtility.FromJson rejects.
        /// </summary>
        public static T FromJson<T>(string json) { return (T)Json.Read(JsonDocument.Parse(json).RootElement, typeof(T)); }
        public static void FromJsonOverwrite(string json, object target) { Json.Fill(target, JsonDocument.Parse(json).RootElement); }
    }

    internal static class Json
    {
        internal static void Fill(object target, JsonElement el)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
                if (el.TryGetProperty(f.Name, out JsonElement value))
                    f.SetValue(target, Read(value, f.FieldType));
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized)
                        yield return f;
        }

        internal static object Read(JsonElement el, Type type)
        {
            if (el.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return el.ValueKind == JsonValueKind.String ? el.GetString() : el.ToString();
            if (type == typeof(bool)) return el.ValueKind == JsonValueKind.True || (el.ValueKind == JsonValueKind.Number && el.GetInt32() != 0);
            if (type.IsEnum) return el.ValueKind == JsonValueKind.String ? Enum.Parse(type, el.GetString().Replace("|", ","), true) : Enum.ToObject(type, el.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(el.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                var items = el.EnumerateArray().Select(x => Read(x, e)).ToArray();
                Array arr = Array.CreateInstance(e, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement x in el.EnumerateArray()) list.Add(Read(x, type.GetGenericArguments()[0]));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (el.ValueKind == JsonValueKind.String) return Resources.Load(el.GetString(), type);
                if (!typeof(ScriptableObject).IsAssignableFrom(type)) return null;
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                Fill(so, el);
                return so;
            }
            object obj = Activator.CreateInstance(type, true);
            Fill(obj, el);
            return obj;
        }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public Dictionary<string, string> headers { get { return new Dictionary<string, string>(); } }
    }

    /// <summary>A real HTTP request: GET for a URL alone, a form POST with a WWWForm. Waiting on it in a coroutine
    /// lasts until the answer or the error is in.</summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task _task;
        private byte[] _bytes = new byte[0];

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return _task == null || _task.IsCompleted; } }
        /// <summary>
        /// Progress jumps from 0 to 1 with nothing between, unlike Unity's WWW, which reports the
        /// download's progress.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string text { get { return isDone ? System.Text.Encoding.UTF8.GetString(_bytes) : string.Empty; } }
        public byte[] bytes { get { return _bytes; } }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) { error = "Invalid URL: " + url; return; }
            _task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = form == null
                        ? await Client.GetAsync(uri)
                        : await Client.PostAsync(uri, new FormUrlEncodedContent(form.Fields));
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
            });
        }

        public void Dispose() { }
    }
}
