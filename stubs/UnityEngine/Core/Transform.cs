// Stand-in for Unity's UnityEngine.Transform: hierarchy and local/world pose.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        internal Transform root
        {
            get { return parentT == null ? this : parentT.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here, not the
            // UnityException that Unity throws.
            return children[index];
        }

        public void SetAsFirstSibling()
        {
            // Without a parent nothing is reordered here, while Unity moves a root object to the
            // front of its scene's root objects.
            parentT?.children.Remove(this);
            parentT?.children.Insert(0, this);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Vector3.Scale(scale, Vector3.Inverse(p.lossyScale));
            }
            Engine.ActivationChanged(gameObject, was);
        }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            return Vector3.Scale(Vector3.Inverse(lossyScale), Quaternion.Inverse(rotation) * (p - position));
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }

        internal RectTransform ReplaceWithRect()
        {
            var r = new RectTransform { gameObject = gameObject, parentT = parentT, localPosition = localPosition, localRotation = localRotation, localScale = localScale };
            r.children.AddRange(children);
            children.ForEach(c => c.parentT = r);
            if (parentT != null)
            {
                parentT.children[parentT.children.IndexOf(this)] = r;
            }
            gameObject.components[0] = r;
            gameObject.transform = r;
            destroyed = true;
            return r;
        }
    }
}
