// Stand-in for UnityEngine value types and static services (Unity engine): vectors, colours, Time, Input, Debug, Application, PlayerPrefs, Resources, JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Vector2Int
{
    public int x, y;
    public Vector2Int(int x, int y) { this.x = x; this.y = y; }
    public static implicit operator Vector2(Vector2Int v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => a * -1;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

// Keeps Euler angles only: positions ignore rotation here.
public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion identity => new Quaternion();
    public static Quaternion Euler(Vector3 e) => new Quaternion { eulerAngles = e };
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1);
    public static Color black => new Color(0, 0, 0);
    public static Color red => new Color(1, 0, 0);
    public static Color green => new Color(0, 1, 0);
    public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
    public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public struct Color32
{
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
    public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

[AttributeUsage(AttributeTargets.All)] public class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.All)] public class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

public static class Mathf
{
    public const float PI = (float)Math.PI;
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int Max(int a, int b) => Math.Max(a, b);
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Round(float f) => (float)Math.Round(f);
}

public static class Random
{
    static readonly System.Random rng = new System.Random();
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    /// <summary>
    /// Never returns max, since NextDouble stays below 1, unlike Unity, whose float Range includes
    /// max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}

public static class Time
{
    public static float timeScale = 1f;
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float time => (float)timeD;
    public static float unscaledTime => (float)unscaledTimeD;
    public static int frameCount { get; internal set; }
    internal static double timeD, unscaledTimeD;
}

public static class Input
{
    internal static bool held, down, up, pendDown, pendUp;
    public static Vector3 mousePosition { get; internal set; }
    /// <summary>
    /// Only button 0 is tracked, so any other button index gives false in this stub, unlike Unity,
    /// which also reports the right and middle buttons.
    /// </summary>
    public static bool GetMouseButtonDown(int b) => b == 0 && down;
    public static bool GetMouseButton(int b) => b == 0 && held;
    public static bool GetMouseButtonUp(int b) => b == 0 && up;
}

/// <summary>
/// Fixed at 1080 by 1920 in this stub, unlike Unity, which reports the size of the actual screen or
/// window.
/// </summary>
public static class Screen { public static int width = 1080, height = 1920; }

public static class SystemInfo
{
    /// <summary>
    /// Fixed strings in this stub, unlike Unity, which reads the model and the identifier from the
    /// running device.
    /// </summary>
    public static string deviceModel = "Linux PC", deviceUniqueIdentifier = "standin-device-0000000001";
}

public static class Application
{
    /// <summary>
    /// isEditor, platform and version are fixed here to a Linux editor whatever machine runs the
    /// code, unlike Unity, which reports the real platform and takes version from the player
    /// settings.
    /// </summary>
    public static bool isEditor = true;
    public static RuntimePlatform platform = RuntimePlatform.LinuxEditor;
    public static string version = "1.0", persistentDataPath, temporaryCachePath;
    /// <summary>
    /// Gives the folder that holds this assembly, and Resources loads from beneath it, unlike
    /// Unity, whose dataPath is the Assets folder in the editor or the game data folder in a
    /// player.
    /// </summary>
    public static string dataPath => Path.GetDirectoryName(typeof(Application).Assembly.Location);
    public static int targetFrameRate = -1;
    public static void Quit() => Host.Quit();
}

public static class Debug
{
    public class Logger { public bool logEnabled = true; }
    public static readonly Logger unityLogger = new Logger();
    public static bool isDebugBuild => true;
    /// <summary>
    /// Messages go to standard output with a text prefix, unlike Unity, which sends them to its
    /// console and log file tagged with a log type.
    /// </summary>
    static void Write(string kind, object m) { if (unityLogger.logEnabled) Console.WriteLine(kind + m); }
    public static void Log(object m) => Write("", m);
    public static void LogWarning(object m) => Write("Warning: ", m);
    public static void LogError(object m) => Write("Error: ", m);
    public static void LogException(Exception e) => Write("Exception: ", e);
}

// Kept as JSON in persistentDataPath: loaded on first use, written by Save (and on quit).
public static class PlayerPrefs
{
    static Dictionary<string, object> data;
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    static Dictionary<string, object> Data => data ??= File.Exists(FilePath)
        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
    internal static void Drop() => data = null;
    public static bool HasKey(string k) => Data.ContainsKey(k);
    public static void DeleteKey(string k) => Data.Remove(k);
    public static void SetString(string k, string v) => Data[k] = v;
    public static void SetInt(string k, int v) => Data[k] = (long)v;
    public static string GetString(string k, string def = "") => Data.TryGetValue(k, out var v) && v is string s ? s : def;
    public static int GetInt(string k, int def = 0) => Data.TryGetValue(k, out var v) && v is long l ? (int)l : def;
    public static void Save() { if (data != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Formatting.Indented)); }
}

// Unity serializes public and [SerializeField] fields only, never properties.
class FieldsOnly : DefaultContractResolver
{
    internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };
    protected override List<MemberInfo> GetSerializableMembers(Type t) => Host.SerializedFields(t).Cast<MemberInfo>().ToList();
    protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
    {
        var p = base.CreateProperty(m, ms);
        p.Readable = p.Writable = true;
        return p;
    }
}

public static class JsonUtility
{
    public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
    public static object FromJson(string json, Type t) => JsonConvert.DeserializeObject(json, t, FieldsOnly.Settings);
    public static string ToJson(object o, bool pretty = false) => JsonConvert.SerializeObject(o, pretty ? Formatting.Indented : Formatting.None, FieldsOnly.Settings);
}

// Assets are JSON files: <dir of Engine.dll>/Resources/<path>.json.
public static class Resources
{
    static T Read<T>(string file) where T : Object
    {
        var o = (T)JsonUtility.FromJson(File.ReadAllText(file), typeof(T));
        if (o != null) o.name = Path.GetFileNameWithoutExtension(file);
        return o;
    }
    static string Dir(string path) => Path.Combine(Application.dataPath, "Resources", path);
    public static T Load<T>(string path) where T : Object => File.Exists(Dir(path + ".json")) ? Read<T>(Dir(path + ".json")) : null;
    public static T[] LoadAll<T>(string path) where T : Object => !Directory.Exists(Dir(path)) ? new T[0]
        : Directory.GetFiles(Dir(path), "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(Read<T>).ToArray();
}
