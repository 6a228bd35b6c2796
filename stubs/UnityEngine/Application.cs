// Stand-in for the Unity engine: Application, Debug, SystemInfo and UnityException.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer on any machine, unlike Unity, which reports the real platform.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static NetworkReachability internetReachability
        {
            // Fixed; Unity reports the device's actual connection.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // Applied at the end of the frame.
        public static void LoadLevel(string name)
        {
            Engine.PendingLevel = name;
        }

        public static void OpenURL(string url)
        {
            // Only logged, where Unity opens the URL.
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
            Debug.Log("Quit");
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Log("Warning: " + message);
        }

        internal static void LogError(object message)
        {
            Log("Error: " + message);
        }

        internal static void LogException(Exception e)
        {
            Log("Exception: " + e);
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return "Linux"; }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
