// Stand-in for the Unity engine: time, input, maths, logging, player prefs, resources, scenes, UI and media.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static bool mouseDown, mouseUp, escapeDown;

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is tracked, and any other button reads false, unlike Unity.
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Escape && escapeDown;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // max excluded
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // The result never reaches max, unlike Unity's float Range, which includes it.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Mathf
    {
        public static float Ceil(float f)
        {
            return (float)Math.Ceiling(f);
        }

        public static float Clamp(float value, float min, float max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // The URL is only printed, not opened as Unity would open it.
            Console.WriteLine("OpenURL " + url);
        }
    }

    // a JSON file at $PLAYER_PREFS, written on each Set
    public static class PlayerPrefs
    {
        static Dictionary<string, double> values;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? Path.Combine(Path.GetTempPath(), "playerprefs.json"); }
        }

        static Dictionary<string, double> Values
        {
            get
            {
                return values ??= File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, double>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, double>();
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out double v) ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out double v) ? (float)v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        static void Set(string key, double value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        internal static void Reload()
        {
            values = null;
        }
    }

    // Resources/<path>.xml beside the program
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
            return File.Exists(file) ? new TextAsset { name = path, bytes = File.ReadAllBytes(file) } : null;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }

        // no sound device: nothing is heard
        public void Play()
        {
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, Action> effects = new Dictionary<string, Action>();

        public void SetTrigger(string name)
        {
            // Unity sets an animator parameter, but here the trigger is only logged and any effect
            // given for it runs at once.
            Debug.Log(gameObject.name + " > " + name);
            if (effects.TryGetValue(name, out Action effect))
            {
                effect();
            }
        }

        // not Unity's API: the scene gives a trigger the effect its animation has
        public void Effect(string trigger, Action effect)
        {
            effects[trigger] = effect;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; }
    }

    public class Slider : Component
    {
        float current, min, max = 1f;

        public float minValue { get { return min; } set { min = value; this.value = current; } }
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        public float value { get { return current; } set { current = Mathf.Clamp(value, min, max); } }
    }

    public class Image : Component
    {
        public Sprite sprite { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is accepted and true is returned, unlike Unity, which returns false for a
            // parameter the mixer does not expose.
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // at the end of the frame
        public static void LoadScene(string sceneName)
        {
            Driver.pendingScene = sceneName;
        }
    }
}
