// Stands in for UnityEngine.Canvas and UnityEngine.ICanvasRaycastFilter.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera);
    }
}
