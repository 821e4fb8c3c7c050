// Stand-in for Unity's UnityEngine.Time: a fixed step per Engine.Frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get { return Engine.FrameSeconds; } }
        public static float timeScale { get; set; } = 1;
        internal static int frameCount;
    }
}
