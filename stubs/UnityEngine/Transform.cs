// Stand-in for the Unity engine: Transform (hierarchy, local and world placement) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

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

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // The component-wise product of the local scales up the chain, ignoring rotation.
            // Unity derives lossyScale from the world matrix, so the two differ under a rotated
            // parent with non-uniform scale.
            get { return parentT == null ? localScale : Mul(parentT.lossyScale, localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        // Walks the children by index, as Unity's enumerator does.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        public void SetAsFirstSibling()
        {
            // A root object keeps its place in this stub. Unity moves it first among the scene's
            // root objects.
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(0, this);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Div(scale, p.lossyScale);
            }
            Host.Refresh(go);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 q = localRotation * Mul(localScale, point) + localPosition;
            return parentT == null ? q : parentT.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentT != null) point = parentT.InverseTransformPoint(point);
            return Div(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1E-10f) rotation = Quaternion.LookRotation(d);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion r = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * r;
            else rotation = r * rotation;
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        internal static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    // UI placement; the offsets and size are kept as plain values (no anchors).
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
