// Stand-in for Unity's UnityEngine.Camera: a perspective camera over the 1280 x 720 screen.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                return Engine.GetAllObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);
            }
        }

        float TanHalf
        {
            get { return (float)Math.Tan(fieldOfView * Math.PI / 360); }
        }

        /// <summary>
        /// Uses the whole screen, unlike Unity, which uses the camera's own pixel rectangle; the
        /// two differ when the viewport is not full-screen.
        /// </summary>
        float Aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (2 * position.x / Screen.width - 1) * TanHalf * Aspect;
            float y = (2 * position.y / Screen.height - 1) * TanHalf;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / (p.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (p.y / (p.z * TanHalf) + 1) / 2 * Screen.height, p.z);
        }
    }
}
