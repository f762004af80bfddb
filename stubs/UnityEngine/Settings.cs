// Stands in for UnityEngine.Screen, Resolution, SystemInfo, QualitySettings and Random: a 1280x720 landscape Android phone.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static Resolution currentResolution { get { return new Resolution { width = 1280, height = 720 }; } }
        /// <summary>
        /// The fullscreen argument is ignored here, where Unity also switches the window's
        /// full-screen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
        internal static void Reset() { width = 1280; height = 720; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 8.1.0 / API-27"; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Random
    {
        static System.Random s_rng = new System.Random();
        static int s_seed;

        public static int seed { get { return s_seed; } set { s_seed = value; s_rng = new System.Random(value); } }
        // Max excluded for ints, included for floats, as in Unity.
        public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }
    }
}
