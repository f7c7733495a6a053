// Stand-in for Unity's value types and small engine services (not the real engine): vectors, colours,
// renderers, input, time, screen, camera, GUI labels, yield instructions, PlayerPrefs, JsonUtility,
// Resources, Application, Debug and Random. Called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 up => new Vector2(0f, 1f);
    public float magnitude => (float)Math.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : new Vector2();
    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 Reflect(Vector2 direction, Vector2 normal) => direction - normal * (2f * Dot(direction, normal));
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3();
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
}

public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion identity => new Quaternion();
    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
}

public static class Mathf
{
    public const float PI = (float)Math.PI;
    public const float Rad2Deg = 180f / PI;
    public const float Deg2Rad = PI / 180f;
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color black => new Color(0f, 0f, 0f);
    public static Color gray => new Color(.5f, .5f, .5f);
    public static Color white => new Color(1f, 1f, 1f);
    public static Color clear => new Color(0f, 0f, 0f, 0f);
    public static Color Lerp(Color x, Color y, float t) =>
        new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
}

public class Gradient { }
public class Sprite : Object { }
public class AudioClip : Object { }
public class ScriptableObject : Object { }
public class Canvas : Behaviour { }

public class Renderer : Behaviour
{
    public int sortingOrder;
}

public class SpriteRenderer : Renderer
{
    public Color color = new Color(1f, 1f, 1f);
}

/// <summary>Nothing is drawn here.</summary>
public class LineRenderer : Renderer
{
    public Gradient colorGradient;
    public void SetPosition(int index, Vector3 position) { }
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

/// <summary>No sound device here: what would be heard is written to the log.</summary>
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public bool isPlaying { get; private set; }
    public void PlayOneShot(AudioClip sound) => Debug.Log("Sound " + sound.name);

    public void Play()
    {
        isPlaying = true;
        Debug.Log((loop ? "Loop " : "Sound ") + clip.name);
    }

    public void Stop()
    {
        if (isPlaying) Debug.Log("Stop " + clip.name);
        isPlaying = false;
    }
}

public class Camera : Behaviour
{
    public float orthographicSize = 5f;
    public static Camera main => Object.FindObjectOfType<Camera>();

    /// <summary>Orthographic: the screen's height spans twice orthographicSize, centred on the camera.</summary>
    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        var unitsPerPixel = 2f * orthographicSize / Screen.height;
        var centre = transform.position;
        return new Vector3(centre.x + (position.x - Screen.width / 2f) * unitsPerPixel,
            centre.y + (position.y - Screen.height / 2f) * unitsPerPixel, centre.z + position.z);
    }
}

public enum KeyCode { Space, Escape }

public static class Input
{
    internal static bool held, wasHeld;
    internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    public static Vector3 mousePosition { get; internal set; }
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    /// <summary>
    /// Only button 0 is tracked here; in Unity other buttons can read true.
    /// </summary>
    public static bool GetMouseButton(int button) => button == 0 && held;
    public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
    public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
}

public static class Time
{
    public static float timeScale = 1f;
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
}

public static class Screen
{
    /// <summary>
    /// The screen is fixed at 1080 by 1920 here, while Unity reports the real window size.
    /// </summary>
    public static int width => 1080;
    public static int height => 1920;
}

/// <summary>Nothing is laid out here: labels are only listed.</summary>
public struct Rect
{
    public Rect(float x, float y, float width, float height) { }
}

public enum TextAnchor { UpperLeft }

public class GUIStyleState
{
    public Color textColor;
}

public class GUIStyle
{
    public TextAnchor alignment;
    public int fontSize;
    public GUIStyleState normal = new GUIStyleState();
}

public static class GUI
{
    /// <summary>Host-facing: the labels drawn in this frame's OnGUI.</summary>
    public static readonly List<(Rect position, string text, GUIStyle style)> labels = new List<(Rect, string, GUIStyle)>();
    public static void Label(Rect position, string text, GUIStyle style) => labels.Add((position, text, style));
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class WaitUntil
{
    internal readonly Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
}

/// <summary>Kept in memory for the run of the program.</summary>
public static class PlayerPrefs
{
    private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
    public static void SetInt(string key, int value) => values[key] = value;
    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? (int)v : defaultValue;
    public static void SetString(string key, string value) => values[key] = value;
    public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? (string)v : defaultValue;
    public static void DeleteAll() => values.Clear();
}

/// <summary>Public fields to and from JSON.</summary>
public static class JsonUtility
{
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
    /// <summary>
    /// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out.
    /// </summary>
    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
}

public static class Resources
{
    /// <summary>Reads Resources/NAME.json beside the program.</summary>
    public static T Load<T>(string path) where T : Object =>
        JsonUtility.FromJson<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json")));
}

public enum LogType { Error, Log }

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static LogCallback logMessageReceived;
    public static Action quitting;
    public static string version => "1.0";
    /// <summary>
    /// Only the quitting callback runs here, and the program carries on; in Unity the player ends.
    /// </summary>
    public static void Quit() => quitting?.Invoke();
    /// <summary>No browser here: the address is written to the log.</summary>
    public static void OpenURL(string url) => Debug.Log("Open URL " + url);
}

public static class Debug
{
    /// <summary>
    /// Messages reach only logMessageReceived listeners and are lost when there are none, unlike
    /// Unity, which also writes them to its console.
    /// </summary>
    public static void Log(object message) => Application.logMessageReceived?.Invoke(message.ToString(), "", LogType.Log);
    public static void LogError(object message) => Application.logMessageReceived?.Invoke(message.ToString(), "", LogType.Error);
}

public static class Random
{
    private static readonly System.Random random = new System.Random();
    public static int Range(int min, int max) => random.Next(min, max);
}

public class SerializeField : Attribute { }

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class TooltipAttribute : Attribute
{
    public TooltipAttribute(string tooltip) { }
}
