// Stand-in for the Unity engine's value types, services (Time, Screen, Input, Camera, Random,
// Debug, PlayerPrefs, Resources) and plain data components. Not Unity's code: a plain
// replacement, written from what the game's scripts call, so that they run outside the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public static Vector2 down { get { return new Vector2(0, -1); } }
        public float magnitude { get { return MathF.Sqrt(x * x + y * y); } }
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector2 v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override string ToString() { return "(" + x.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + "," + y.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        /// <summary>
        /// Prints only x and y, the same text as a Vector2; Unity's Vector3 text also includes z.
        /// </summary>
        public override string ToString() { return ((Vector2)this).ToString(); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        public static implicit operator int(LayerMask m) { return m.value; }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
        /// <summary>
        /// NextDouble stays below 1, so max itself never comes out here; Unity's float Range
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, timeScale = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 unless the host writes them; Unity reports the real window size.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    /// <summary>Mouse state, fed by the host with SetMouse.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool pressed, wasPressed, down, up;
        public static void SetMouse(Vector3 position, bool isPressed) { mousePosition = position; pressed = isPressed; }
        internal static void NextFrame() { down = pressed && !wasPressed; up = !pressed && wasPressed; wasPressed = pressed; }
        /// <summary>
        /// Only button 0 exists here. Any other button reads false, where Unity also reports the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }

    /// <summary>An orthographic camera: world units to pixels by the screen height.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    // The camera's enabled flag is not checked; Unity's Camera.main skips disabled
                    // cameras.
                    if (go.tag == "MainCamera" && go.activeInHierarchy && camera != null) return camera;
                }
                return null;
            }
        }

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) / PixelsPerUnit + c.x, (s.y - Screen.height / 2f) / PixelsPerUnit + c.y, s.z + c.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    /// <summary>Saved values, kept in PlayerPrefs.json in the working directory.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static Dictionary<string, string> data;

        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(FileName) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName)) : new Dictionary<string, string>();
                return data;
            }
        }

        /// <summary>
        /// The file is rewritten on every set; Unity saves on quit or on PlayerPrefs.Save.
        /// </summary>
        static void Set(string key, string value) { Data[key] = value; File.WriteAllText(FileName, JsonSerializer.Serialize(data)); }

        public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue("i:" + key, out string v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Set("i:" + key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue("s:" + key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set("s:" + key, value); }
        public static void DeleteAll() { Data.Clear(); File.Delete(FileName); }
    }

    /// <summary>
    /// Loads from the Resources folder beside the binaries: a view file (JSON: name, components,
    /// active, text, children) as a GameObject outside the scene, a JSON data file as a
    /// ScriptableObject, any other existing file as a blank asset; null when no file exists.
    /// </summary>
    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (cache.TryGetValue(key, out Object cached)) return (T)cached;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0) return null;
            Object asset;
            if (typeof(T) == typeof(GameObject))
                asset = BuildView(JsonNode.Parse(File.ReadAllText(files[0])), null);
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
                asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(files[0]), typeof(T), new JsonSerializerOptions { IncludeFields = true });
            else
                asset = (Object)Activator.CreateInstance(typeof(T));
            asset.name = Path.GetFileName(path);
            cache[key] = asset;
            return (T)asset;
        }

        static GameObject BuildView(JsonNode node, Transform parent)
        {
            var go = new GameObject((string)node["name"], false);
            go.transform.SetParent(parent, false);
            go.activeSelf_ = (bool?)node["active"] ?? true;
            foreach (JsonNode c in node["components"]?.AsArray() ?? new JsonArray())
                go.AddComponent(Type.GetType("UnityEngine.UI." + c) ?? Type.GetType("UnityEngine." + c));
            if (node["text"] != null) go.GetComponent<UI.Text>().text = (string)node["text"];
            foreach (JsonNode child in node["children"]?.AsArray() ?? new JsonArray()) BuildView(child, go.transform);
            return go;
        }
    }

    public class ScriptableObject : Object { }
    public class Sprite : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Behaviour
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, isPlaying;
        /// <summary>
        /// Play and Stop only flip isPlaying and no sound is made. isPlaying stays true until Stop,
        /// while in Unity it turns false when a clip that does not loop ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
