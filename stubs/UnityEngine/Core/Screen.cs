// Stand-in for Unity's UnityEngine.Screen and Resolution: a 1280 x 720 window.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static bool fullScreen { get; private set; }

        public static Resolution currentResolution
        {
            // This stays 1280 x 720 even after SetResolution, while Unity reports the display's
            // current mode.
            get { return new Resolution { width = 1280, height = 720 }; }
        }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }
}
