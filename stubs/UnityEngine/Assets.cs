// Stand-in for Unity's assets and renderers: Resources (files under the game's Resources folder and
// the host's prefabs), Sprite, Texture, Shader, Material, TextAsset, AudioClip, AudioSource,
// Animator, Camera, Canvas, ParticleSystem, TrailRenderer, Mesh and their kin. Nothing is drawn:
// each keeps the state the game sets, and sounds play for their clip's length in game time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Loads from the folders in GAME_RESOURCES (separated by ':', searched in order), then the
    /// Resources folder beside the program; GameObjects come from the host's prefabs.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static IEnumerable<string> Roots()
        {
            string s = Environment.GetEnvironmentVariable("GAME_RESOURCES");
            if (!string.IsNullOrEmpty(s)) foreach (string r in s.Split(':')) yield return r;
            yield return Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        static string FindFile(string path, string[] exts)
        {
            if (string.IsNullOrEmpty(path)) return null;
            foreach (string root in Roots())
                foreach (string ext in exts)
                {
                    string f = Path.Combine(root, path + ext);
                    if (File.Exists(f)) return f;
                }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject prefab = Engine.GetPrefab(path);
                if (prefab != null || type == typeof(GameObject)) return prefab;
            }
            string key = Environment.GetEnvironmentVariable("GAME_RESOURCES") + ">" + type.Name + ":" + path;
            if (cache.TryGetValue(key, out Object o)) return o;
            string name = Path.GetFileName(path);
            string file;
            if (type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Object))
            {
                if ((file = FindFile(path, new[] { ".png" })) != null)
                {
                    byte[] b = File.ReadAllBytes(file);
                    // Width and height are read as big-endian numbers from the PNG header; unlike
                    // Unity, no pixels are decoded, so the sprite or texture carries only its
                    // size.
                    int w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    int h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                    o = type == typeof(Sprite) || type == typeof(Object)
                        ? new Sprite(new Rect(0, 0, w, h)) { name = name }
                        : (Object)new Texture2D(w, h) { name = name };
                }
            }
            if (o == null && (type == typeof(AudioClip) || type == typeof(Object)) && (file = FindFile(path, new[] { ".wav" })) != null)
            {
                byte[] b = File.ReadAllBytes(file);
                int byteRate = BitConverter.ToInt32(b, 28);
                // Unlike Unity, no samples are decoded and the clip gets only a length: the bytes
                // past a 44-byte WAV header divided by the byte rate at offset 28, so 88200 data
                // bytes at 44100 bytes a second give 2 seconds.
                o = new AudioClip { name = name, length = (b.Length - 44) / (float)byteRate };
            }
            if (o == null && (type == typeof(Shader) || type == typeof(Object)) && FindFile(path, new[] { ".shader" }) != null)
                o = new Shader { name = name };
            if (o == null && (type == typeof(TextAsset) || type == typeof(Object)) && (file = FindFile(path, new[] { ".txt", ".json", ".csv", ".bytes" })) != null)
                o = new TextAsset(File.ReadAllText(file)) { name = name };
            if (o != null) cache[key] = o;
            return o;
        }
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture { public Texture2D(int w, int h) { width = w; height = h; } }
    public sealed class Sprite : Object
    {
        public Rect rect { get; }
        public Sprite(Rect rect) { this.rect = rect; }
    }
    public sealed class Shader : Object { }
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        internal Material() { name = "Default UI Material"; }
        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException(nameof(shader), "Value cannot be null.");
            this.shader = shader;
            name = shader.name;
        }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { props[name] = value; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Color GetColor(string name) { return props.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public float GetFloat(string name) { return props.TryGetValue(name, out object v) ? (float)v : 0f; }
    }

    public sealed class AudioClip : Object { public float length { get; internal set; } }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        double endTime = -1;
        public bool isPlaying { get { return clip != null && (loop ? endTime >= 0 : Time.time < endTime - 1e-6); } }
        public void Play()
        {
            if (clip == null) return;
            endTime = Time.time + clip.length;
            Engine.Log("Sound: " + clip.name);
        }
        public void Stop() { endTime = -1; }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last played.</summary>
        public string State;
        /// <summary>
        /// Only the state name is kept; unlike Unity, no animation runs and no transition takes
        /// place.
        /// </summary>
        public void Play(string stateName) { State = stateName; }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Engine.LiveObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                             .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }
        /// <summary>World space is screen space in pixels for every camera of this stand-in.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return new Vector3(position.x, position.y, position.z); }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rectangle's local space; true when it falls inside.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p);
            return rect.rect.Contains(p);
        }
    }

    public class Renderer : Component
    {
        public Material material;
        public bool receiveShadows;
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class TrailRenderer : Renderer
    {
        public float time = 5f;
        /// <summary>Nothing is drawn, so there are no trail points to clear.</summary>
        public void Clear() { }
    }
    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }
    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } }
    }

    public sealed class ParticleSystem : Component
    {
        Color m_StartColor = Color.white;
        bool playing;
        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// Unlike Unity, where a system that has stopped emitting and whose particles have died is
        /// no longer playing, this flag stays true until Stop is called.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public MainModule main { get { return new MainModule(this); } }

        /// <summary>A handle to its system, as in Unity: a copy sets the system's own values.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem s) { system = s; }
            public MinMaxGradient startColor
            {
                get { return system.m_StartColor; }
                set { system.m_StartColor = value.color; }
            }
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }
}
