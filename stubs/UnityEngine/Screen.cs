// Stand-in for the Unity engine (UnityEngine): Screen (a 1920x1080 display and the window size asked of it).
namespace UnityEngine
{
    public static partial class Screen
    {
        const int DisplayWidth = 1920, DisplayHeight = 1080, DisplayRefresh = 60;

        static int w = DisplayWidth, h = DisplayHeight;

        public static int width => w;
        public static int height => h;
        public static bool fullScreen { get; set; }

        /// <summary>Full screen: the size asked, no larger than the display. Windowed: the display's own.</summary>
        public static Resolution currentResolution => fullScreen
            ? new Resolution { width = System.Math.Min(w, DisplayWidth), height = System.Math.Min(h, DisplayHeight), refreshRate = DisplayRefresh }
            : new Resolution { width = DisplayWidth, height = DisplayHeight, refreshRate = DisplayRefresh };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = fullscreen ? System.Math.Min(width, DisplayWidth) : width;
            h = fullscreen ? System.Math.Min(height, DisplayHeight) : height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            w = DisplayWidth; h = DisplayHeight; fullScreen = false;
        }
    }
}
