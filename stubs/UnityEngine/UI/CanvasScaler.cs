// Stands in for UnityEngine.UI.CanvasScaler: keeps matchWidthOrHeight, scales nothing.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;
    }
}
