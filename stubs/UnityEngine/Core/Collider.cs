// Stand-in for Unity's Collider and BoxCollider (axis-aligned boxes, size and centre in local units).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }
}
