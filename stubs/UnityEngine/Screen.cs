// Stand-in for UnityEngine.Screen: a fixed window of settings that the program can read and change; there is no display.
namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// Fixed here; Unity reads the display's dpi.
        /// </summary>
        public static float dpi => 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }
        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static void SetResolution(int newWidth, int newHeight, bool fullscreen)
        {
            // Takes effect at once in this stub; Unity applies the new size only when the current
            // frame ends.
            width = newWidth;
            height = newHeight;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int newWidth, int newHeight, FullScreenMode mode)
        {
            width = newWidth;
            height = newHeight;
            fullScreenMode = mode;
        }
    }
}
