// Stand-in for UnityEngine.Application (Unity engine, not served by any registry): data folders and platform set by the host, OpenURL logged, Quit ends the loop.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        private static string s_PersistentDataPath = Path.Combine(Environment.CurrentDirectory, "data");

        /// <summary>Where the program saves its files (created when read); the host sets it.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; }
            set => s_PersistentDataPath = value;
        }

        /// <summary>The game's data folder (a folder beside the program by default; it has a parent folder).</summary>
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; } = NetworkReachability.NotReachable;

        /// <summary>Logs the address (nothing is opened). The host can read the last one.</summary>
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        public static string LastOpenedURL { get; private set; }

        /// <summary>Ends the program at the end of this frame (Engine.QuitRequested / Engine.HasQuit).</summary>
        public static void Quit() => Engine.RequestQuit();
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WP8Player = 26, tvOS = 31,
    }

    public enum NetworkReachability { NotReachable = 0 }
}
