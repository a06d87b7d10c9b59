// Stand-in for the Unity engine: Transform (hierarchy, local and world position/rotation/scale) and
// RectTransform (its size and anchored position as plain values, no layout).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Reparent(parent, worldPositionStays);
            EngineLoop.RefreshTree(gameObject);
        }
        internal void Reparent(Transform np, bool stays)
        {
            if (np == null) np = null;
            if (np == p) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            p?.kids.Remove(this);
            p = np;
            np?.kids.Add(this);
            if (stays) { position = wp; rotation = wr; localScale = np == null ? ws : Div(ws, np.lossyScale); }
        }

        internal static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position { get => p == null ? lp : p.TransformPoint(lp); set => lp = p == null ? value : p.InverseTransformPoint(value); }
        public Quaternion rotation { get => p == null ? lr : p.rotation * lr; set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
        public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 v) { v = lp + lr * Vector3.Scale(ls, v); return p == null ? v : p.TransformPoint(v); }
        public Vector3 TransformVector(Vector3 v) { v = lr * Vector3.Scale(ls, v); return p == null ? v : p.TransformVector(v); }
        public Vector3 InverseTransformPoint(Vector3 v)
        {
            if (p != null) v = p.InverseTransformPoint(v);
            return Div(Quaternion.Inverse(lr) * (v - lp), ls);
        }

        public void Rotate(Vector3 eulers) => lr = (lr * Quaternion.Euler(eulers)).normalized;
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d);
        }

        public Transform root { get { var t = this; while (t.p != null) t = t.p; return t; } }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, while Unity also reorders root objects among the
            // scene's other roots.
            if (p == null) return;
            p.kids.Remove(this);
            p.kids.Insert(Math.Max(0, Math.Min(index, p.kids.Count)), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, anchoredPosition;
    }
}
