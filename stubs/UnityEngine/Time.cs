// Stand-in for the Unity engine: Time (a fixed 1/60 s step per frame, no sleeping) and Screen.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Reads the same simulated clock as time, while in Unity it counts real wall-clock time
        /// since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Engine.time; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.time - Engine.levelLoadTime); } }
        public static int frameCount { get { return Engine.frameCount; } }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        static ScreenOrientation? orientationSet;

        // Landscape when the screen is wider than high, unless set.
        public static ScreenOrientation orientation
        {
            get { return orientationSet ?? (width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait); }
            set { orientationSet = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
