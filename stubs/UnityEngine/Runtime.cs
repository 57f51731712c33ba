// Stand-in for Unity's Time, Input, KeyCode, Debug, Application, Screen, Display, Cursor and PlayerPrefs (plain engine replacement; no Unity code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Frame timing, advanced by the host's frame loop.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static bool inFixedTimeStep { get; internal set; }

        internal static void Reset()
        {
            deltaTime = time = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = fixedTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    /// <summary>Keyboard input, answered from the keys the host pressed.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PressOnce = new HashSet<KeyCode>();

        internal static void Press(KeyCode[] keys)
        {
            foreach (KeyCode k in keys) { s_PendingDown.Add(k); s_PressOnce.Add(k); }
        }

        internal static void Hold(KeyCode key) => s_PendingDown.Add(key);

        internal static void Release(KeyCode key)
        {
            if (s_Held.Contains(key)) s_PendingUp.Add(key);
        }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in s_PendingUp) { s_Held.Remove(k); s_Up.Add(k); }
            s_PendingUp.Clear();
            foreach (KeyCode k in s_PendingDown)
                if (s_Held.Add(k)) s_Down.Add(k);
            s_PendingDown.Clear();
        }

        internal static void EndFrame()
        {
            foreach (KeyCode k in s_PressOnce) s_PendingUp.Add(k);
            s_PressOnce.Clear();
        }

        internal static void Clear()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_PendingDown.Clear(); s_PendingUp.Clear(); s_PressOnce.Clear();
        }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);

        /// <summary>
        /// Names go through Enum.TryParse of KeyCode names, so "LeftShift" works but Unity's "left
        /// shift" does not, and an unknown name gives false where Unity throws.
        /// </summary>
        public static bool GetKey(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKey(k);

        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);

        public static bool anyKeyDown => s_Down.Count > 0;

        /// <summary>
        /// "Horizontal" from the arrows and A/D, "Vertical" from the arrows and W/S; the project's axes (its Input
        /// Manager settings: HorizontalDpad/Joystick, VerticalDpad/Joystick) from the same keys.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                case "HorizontalDpad":
                case "HorizontalJoystick":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                case "VerticalDpad":
                case "VerticalJoystick":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                // An axis not listed gives 0, where Unity throws for an axis that is not set up.
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Always false: buttons are not read, unlike Unity's Input Manager buttons.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => false;

        public static bool GetButton(string buttonName) => false;
    }

    /// <summary>Unity's key codes, with Unity's values.</summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305,
        LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftWindows = 311,
        RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
        Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9, Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19
    }

    /// <summary>Logging to standard output.</summary>
    public static class Debug
    {
        /// <summary>Every line logged, for the tests (host-only, not Unity's).</summary>
        public static List<string> History { get; } = new List<string>();

        /// <summary>Where log lines go; standard output unless the host points it elsewhere (host-only, not Unity's).</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// Always true, even where Unity would be in a release build.
        /// </summary>
        public static bool isDebugBuild => true;

        private static void Write(string prefix, object message)
        {
            string line = prefix + (message ?? "Null");
            lock (History)
            {
                History.Add(line);
                if (History.Count > 10000) History.RemoveRange(0, 5000);
            }
            Output?.WriteLine(line);
        }

        public static void Log(object message) => Write("", message);

        /// <summary>
        /// context is ignored; Unity uses it to link the log entry to the object.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogWarning(object message, Object context) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogError(object message, Object context) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Exception: ", exception);

        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);

        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }

        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32, GameCoreXboxSeries = 36,
        GameCoreXboxOne = 37, PS5 = 38
    }

    /// <summary>The running program: data paths, quit.</summary>
    public static class Application
    {
        /// <summary>The product name; the host sets it (the start uses a neutral one).</summary>
        public static string productName { get; set; } = "Game";
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// Fixed values: isPlaying is always true and the platform is always LinuxPlayer, whatever
        /// the real machine.
        /// </summary>
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        private static string Folder => Environment.GetEnvironmentVariable("GAME_DATA_FOLDER") is string f && f.Length > 0
            ? f
            : Directory.GetCurrentDirectory();

        /// <summary>&lt;folder&gt;/&lt;productName&gt;_Data, where folder is GAME_DATA_FOLDER or the current directory.</summary>
        public static string dataPath => Path.Combine(Folder, productName + "_Data").Replace('\\', '/');

        /// <summary>
        /// Under the data folder, not Unity's per-user location.
        /// </summary>
        public static string persistentDataPath => Path.Combine(Folder, "persistent").Replace('\\', '/');

        public static void Quit() => Host.Quit();

        /// <summary>
        /// The exit code is dropped, unlike Unity, which passes it to the process.
        /// </summary>
        public static void Quit(int exitCode) => Host.Quit();

        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    [Serializable]
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    /// <summary>The window: size and mode, as last set.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// Only the current size, at a fixed 60 Hz; Unity lists the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { currentResolution };

        /// <summary>
        /// Takes effect at once here; Unity applies the change at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
    }

    /// <summary>The monitor.</summary>
    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// Fixed 1920 × 1080 whatever the monitor.
        /// </summary>
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    /// <summary>Preferences kept in memory for the life of the program.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetFloat(string key, float value) => s_Values[key] = value;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => s_Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        /// <summary>
        /// Does nothing, and values are lost at exit, unlike Unity, which writes them to disk.
        /// </summary>
        public static void Save() { }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for Unity's ColorUtility: HTML colour strings.</summary>
    public static class ColorUtility
    {
        private static readonly System.Collections.Generic.Dictionary<string, Color> s_Named = new System.Collections.Generic.Dictionary<string, Color>
        {
            ["red"] = Color.red, ["cyan"] = Color.cyan, ["blue"] = Color.blue, ["darkblue"] = new Color(0f, 0f, 0.627f),
            ["lightblue"] = new Color(0.678f, 0.847f, 0.902f), ["purple"] = new Color(0.502f, 0f, 0.502f), ["yellow"] = Color.yellow,
            ["lime"] = Color.green, ["fuchsia"] = Color.magenta, ["white"] = Color.white, ["silver"] = new Color(0.753f, 0.753f, 0.753f),
            ["grey"] = Color.grey, ["black"] = Color.black, ["orange"] = new Color(1f, 0.647f, 0f), ["brown"] = new Color(0.647f, 0.165f, 0.165f),
            ["maroon"] = new Color(0.502f, 0f, 0f), ["green"] = new Color(0f, 0.502f, 0f), ["olive"] = new Color(0.502f, 0.502f, 0f),
            ["navy"] = new Color(0f, 0f, 0.502f), ["teal"] = new Color(0f, 0.502f, 0.502f), ["aqua"] = Color.cyan, ["magenta"] = Color.magenta
        };

        /// <summary>Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#') return s_Named.TryGetValue(htmlString.ToLowerInvariant(), out color);
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = new System.Text.StringBuilder();
                foreach (char c in hex) expanded.Append(c).Append(c);
                hex = expanded.ToString();
            }
            if ((hex.Length != 6 && hex.Length != 8) ||
                !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out uint value)) return false;
            if (hex.Length == 6) value = (value << 8) | 0xFF;
            color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }

    }
}
