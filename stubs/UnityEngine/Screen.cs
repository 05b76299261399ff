// Stand-in for UnityEngine's Screen, Resolution, ScreenOrientation and QualitySettings (Unity engine, not served by any registry): values the host sets and the program reads or changes; what SetResolution and SetQualityLevel set is kept in PlayerPrefs and comes back at the next start, as with Unity's player.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, Landscape = 3 }

    public sealed class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get; } = new Resolution { width = 1280, height = 720, refreshRate = 60 };
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            PlayerPrefs.SetInt("Screen.width", width);
            PlayerPrefs.SetInt("Screen.height", height);
            PlayerPrefs.SetInt("Screen.fullScreen", fullscreen ? 1 : 0);
        }

        /// <summary>
        /// Host hook, at the player's start: the size, full screen mode and quality level last
        /// set in this data folder, else a window of the given size at the highest quality.
        /// </summary>
        public static void Restore(int width, int height)
        {
            Screen.width = PlayerPrefs.GetInt("Screen.width", width);
            Screen.height = PlayerPrefs.GetInt("Screen.height", height);
            fullScreen = PlayerPrefs.GetInt("Screen.fullScreen", 0) != 0;
            QualitySettings.Restore();
        }
    }

    public sealed class QualitySettings
    {
        public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        private static int s_Level = 5;
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
            PlayerPrefs.SetInt("QualitySettings.level", s_Level);
        }

        internal static void Restore() => s_Level = PlayerPrefs.GetInt("QualitySettings.level", names.Length - 1);
    }
}
