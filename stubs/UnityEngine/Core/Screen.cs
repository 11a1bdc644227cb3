// Stand-in for UnityEngine's Screen, Resolution, FullScreenMode and SleepTimeout (a fixed 1920x1080 display).
using System;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        FullScreenWindow = 1,
        Windowed = 3,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list here, unlike Unity, which reports the modes the connected display supports.
        /// </summary>
        private static readonly Resolution[] _resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution[] resolutions => (Resolution[])_resolutions.Clone();
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
            fullScreenMode = FullScreenMode.FullScreenWindow;
            sleepTimeout = SleepTimeout.SystemSetting;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        }

        /// <summary>
        /// Width and height change at once here, whereas Unity applies a resolution change only
        /// after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            fullScreen = fullscreenMode != FullScreenMode.Windowed;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
