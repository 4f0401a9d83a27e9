// Stand-in for small parts of the Unity engine (UnityEngine): Time, Input, Cursor, Debug, JsonUtility,
// RenderSettings, Light, and the UI components (UnityEngine.UI) as src/ uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float time;
        public static int frameCount;
        /// <summary>Every frame is a step of 0.02 s, FixedUpdate too.</summary>
        public static float deltaTime => 0.02f * timeScale;
    }

    public enum KeyCode { LeftShift }

    /// <summary>The host sets what is held or pressed for the next frame; it is cleared after it.</summary>
    public static class Input
    {
        public static readonly HashSet<string> Keys = new HashSet<string>();
        public static readonly HashSet<int> HeldButtons = new HashSet<int>();
        public static readonly HashSet<int> ClickedButtons = new HashSet<int>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static bool GetKey(string name) => Keys.Contains(name);
        public static bool GetKey(KeyCode key) => GetKey(Regex.Replace(key.ToString(), "(?<=.)([A-Z])", " $1").ToLowerInvariant());
        public static bool GetKeyDown(string name) => Keys.Contains(name);
        public static bool GetMouseButton(int button) => HeldButtons.Contains(button) || ClickedButtons.Contains(button);
        public static bool GetMouseButtonDown(int button) => ClickedButtons.Contains(button);
        public static float GetAxis(string axis) => Axes.TryGetValue(axis, out float v) ? v : 0;

        internal static void Clear()
        {
            Keys.Clear();
            HeldButtons.Clear();
            ClickedButtons.Clear();
            Axes.Clear();
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString());
        public static void LogException(Exception exception) => Engine.Error(exception);
    }

    public static class JsonUtility
    {
        /// <summary>Public and [SerializeField] fields.</summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj.GetType()
            .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)))
            .ToDictionary(f => f.Name, f => f.GetValue(obj)));
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor;
    }

    public class Light : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour { }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Dropdown : Behaviour
    {
        int m_Value;
        /// <summary>What the scene wires to a change of the value.</summary>
        public Action<int> onValueChanged;
        public int value
        {
            get => m_Value;
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}

// Namespaces that src/ only names in a `using`.
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
namespace UnityEngine.Profiling { public static class Profiler { } }
namespace UnityEditor { public static class EditorApplication { } }
