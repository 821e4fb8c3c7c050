// Stand-in for Unity's UnityEngine.Input: the mouse, fed by Engine.SetMousePosition/PressMouse.
namespace UnityEngine
{
    public static class Input
    {
        internal static bool down;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }
    }
}
