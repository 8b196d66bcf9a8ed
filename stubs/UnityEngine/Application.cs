// Part of the Unity engine stand-in: Application, Time, Debug, SystemInfo, Screen, Input, QualitySettings.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android }

    public class Application
    {
        /// <summary>
        /// Always "1.0" here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static bool isEditor { get { return EngineHost.IsEditor; } }

        // A desktop value, so the mobile-only paths stay off.
        public static RuntimePlatform platform
        {
            get
            {
                return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
                    : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static void Quit() { EngineHost.QuitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)Engine.Clock(); } }
    }

    public class Debug
    {
        public static bool isDebugBuild { get { return EngineHost.IsEditor; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public sealed class SystemInfo
    {
        // Stable per machine and user.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public sealed class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, while Unity reports the current screen or window
        /// size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class Input
    {
        /// <summary>
        /// Never reports a key or touch here, unlike Unity, which reads the device's input.
        /// </summary>
        public static bool anyKey { get { return false; } }
        public static int touchCount { get { return 0; } }
    }

    public sealed class QualitySettings : Object
    {
        static int level;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
    }
}
