// Stand-in for Unity's UnityEngine.Application and RuntimePlatform: a desktop player, no browser.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer, IPhonePlayer, Android, WebGLPlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static string absoluteURL { get { return ""; } }
        public static string version { get { return "1.0"; } }
        public static string loadedLevelName { get { return Engine.LoadedSceneName; } }

        public static void LoadLevel(string name)
        {
            Engine.QueueLoad(name);
        }

        /// <summary>
        /// Only logs the script, unlike Unity, which runs it in the web page that hosts the player.
        /// </summary>
        public static void ExternalEval(string script)
        {
            Engine.LogLines.Add("ExternalEval: " + script);
        }
    }
}
