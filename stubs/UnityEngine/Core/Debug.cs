// Stand-in for Unity's UnityEngine.Debug: lines go to Engine.LogLines.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.LogLines.Add(message?.ToString());
        }

        public static void LogError(object message)
        {
            Engine.LogLines.Add("Error: " + message);
        }
    }
}
