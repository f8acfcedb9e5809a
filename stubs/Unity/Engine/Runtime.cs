// Stand-in for Unity's runtime statics: Time (game time, 1/60 s a frame), Input (fed by the
// player's shell), Application, Debug, Screen, SystemInfo and their enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = StandIn.Player.FrameTime;
            deltaTime = StandIn.Player.FrameTime * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
    }

    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_hKeysDown = new HashSet<KeyCode>();
        static bool s_isMouseHeld, s_isMouseDown, s_isMouseUp, s_isMouseMoved;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>The device's screen: the shell's pointer is the one finger, touching while held and in the frame it lifts.</summary>
        public static int touchCount { get { return s_isMouseHeld || s_isMouseUp ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
            TouchPhase phase = s_isMouseDown ? TouchPhase.Began : s_isMouseUp ? TouchPhase.Ended : s_isMouseMoved ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { phase = phase, position = mousePosition };
        }
        public static bool GetKeyDown(KeyCode key) { return s_hKeysDown.Contains(key); }
        /// <summary>
        /// Only button 0 ever reads as pressed; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_isMouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_isMouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_isMouseUp; }

        /// <summary>The shell's input for the next frame: a key pressed for one frame.</summary>
        public static void PressKey(KeyCode key) { s_hKeysDown.Add(key); }
        /// <summary>The shell's pointer: down, move or up at a screen position, felt during the next frame.</summary>
        public static void Mouse(string action, float x, float y)
        {
            s_isMouseMoved = action == "move" && (x != mousePosition.x || y != mousePosition.y);
            mousePosition = new Vector3(x, y, 0);
            if (action == "down") { s_isMouseDown = !s_isMouseHeld; s_isMouseHeld = true; }
            else if (action == "up") { s_isMouseUp = s_isMouseHeld; s_isMouseHeld = false; }
        }
        internal static void EndFrame() { s_hKeysDown.Clear(); s_isMouseDown = s_isMouseUp = s_isMouseMoved = false; }
        internal static void Reset() { EndFrame(); s_isMouseHeld = false; mousePosition = Vector3.zero; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always Android here, whatever the machine; Unity reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always reachable over a local network here; Unity reports the device's current
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Prints the address; no browser is opened.</summary>
        public static void OpenURL(string url) { StandIn.Shell.Say("OpenURL " + url); }
        /// <summary>Prints that the game asked to quit, and ends the player.</summary>
        public static void Quit() { StandIn.Shell.Say("Quit"); StandIn.Player.QuitRequested = true; }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); Application.Log(message + "", string.Empty, LogType.Log); }
        public static void LogError(object message)
        {
            Console.Error.WriteLine("error: " + message);
            Application.Log(message + "", Environment.StackTrace, LogType.Error);
        }
        public static void LogException(Exception e)
        {
            Console.Error.WriteLine("exception: " + e);
            Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace ?? string.Empty, LogType.Exception);
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// The fullscreen argument is ignored and the new size is read back at once, whereas Unity
        /// applies a resolution change only when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Made from the machine and user names, unlike Unity's hardware-derived identifier;
        /// deviceModel below likewise gives the machine name, not a hardware model.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }
}
