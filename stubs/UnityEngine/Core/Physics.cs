// Stand-in for Unity's Physics, Ray and RaycastHit: rays against axis-aligned BoxColliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; }

        public Vector3 direction
        {
            get { return dir; }
            set { dir = value.normalized; }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        internal float distance;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = RaycastAll(ray, maxDistance).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            foreach (var box in Engine.GetAllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider>()))
            {
                if (!box.enabled)
                {
                    continue;
                }
                // The box's rotation is never used, so every box is tested as aligned with the
                // world axes, while Unity's raycast follows the collider's rotation.
                Vector3 scale = box.transform.lossyScale;
                Vector3 centre = box.transform.position + Vector3.Scale(scale, box.center);
                Vector3 half = Vector3.Scale(scale, box.size) / 2;
                // Because near starts at 0, a ray whose origin lies inside a box hits it at
                // distance 0, at the origin. Unity does not report colliders that contain the
                // ray's origin.
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = Axis(ray.origin, i) - Axis(centre, i), d = Axis(ray.direction, i), h = Math.Abs(Axis(half, i));
                    if (Math.Abs(d) < 1e-9f)
                    {
                        if (Math.Abs(o) > h)
                        {
                            near = far + 1;
                        }
                        continue;
                    }
                    float t1 = (-h - o) / d, t2 = (h - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    hits.Add(new RaycastHit { collider = box, distance = near, point = ray.origin + ray.direction * near });
                }
            }
            return hits.ToArray();
        }

        static float Axis(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }
    }
}
