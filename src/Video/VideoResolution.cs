namespace BRIREVAN.Video
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// A screen resolution with its refresh rate, fullscreen and vSync settings, as kept in the
    /// Video settings entry: {"width", "height", "refreshRate", "fullscreen", "vSyncCount"}.
    /// </summary>
    public class VideoResolution
    {
        public VideoResolution(int width, int height, int refreshRate, bool fullscreen = false)
        {
            Width = width;
            Height = height;
            RefreshRate = refreshRate;
            Fullscreen = fullscreen;
        }

        /// <summary>
        /// Reads the JSON written by Serialize; a missing field keeps its default, and bad JSON
        /// throws.
        /// </summary>
        public VideoResolution(string json)
        {
            var data = JObject.Parse(json);
            Width = (int?)data["width"] ?? 0;
            Height = (int?)data["height"] ?? 0;
            RefreshRate = (int?)data["refreshRate"] ?? 0;
            Fullscreen = (bool?)data["fullscreen"] ?? false;
            VSyncCount = (int?)data["vSyncCount"] ?? 0;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Refresh rate in Hz; zero when not known.
        /// </summary>
        public int RefreshRate { get; set; }

        public bool Fullscreen { get; set; }

        public int VSyncCount { get; set; }

        public string Serialize(bool prettyPrint = true)
        {
            var data = new
            {
                width = Width,
                height = Height,
                refreshRate = RefreshRate,
                fullscreen = Fullscreen,
                vSyncCount = VSyncCount
            };
            return JsonConvert.SerializeObject(data, prettyPrint ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// The text shown in the resolution list, for example "1920 x 1080 @ 60Hz".
        /// </summary>
        public override string ToString()
        {
            if (RefreshRate > 0)
            {
                return $"{Width} x {Height} @ {RefreshRate}Hz";
            }
            return $"{Width} x {Height}";
        }
    }
}
