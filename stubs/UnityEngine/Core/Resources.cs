// Stand-in for Unity's UnityEngine.Resources: nothing to unload.
namespace UnityEngine
{
    public static class Resources
    {
        public static void UnloadUnusedAssets()
        {
        }
    }
}
