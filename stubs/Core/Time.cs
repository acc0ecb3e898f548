// Stand-in for UnityEngine's Time (plain, for running the scripts outside Unity): the host steps fixed frames.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;

        public static float time => (float)timeD;
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float frameDelta)
        {
            frameCount++;
            unscaledDeltaTime = frameDelta;
            deltaTime = frameDelta * timeScale;
            // Here fixedDeltaTime follows the scaled frame step. In Unity it is a fixed interval
            // that scripts can set, independent of the frame time.
            fixedDeltaTime = deltaTime;
            timeD += deltaTime;
        }

        internal static void Reset()
        {
            timeD = 0;
            deltaTime = fixedDeltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
