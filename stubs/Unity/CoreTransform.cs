// Stand-in for UnityEngine.Transform: a plain parent/child hierarchy; world pose = parent pose * local pose. Not Unity's code.

namespace UnityEngine
{
    using System.Collections;
    using System.Collections.Generic;

    public class Transform : Component, IEnumerable
    {
        internal Vector3 si_pos;
        internal Quaternion si_rot = Quaternion.identity;
        internal Vector3 si_scale = Vector3.one;
        internal Transform si_parent;
        internal readonly List<Transform> si_children = new List<Transform>();

        public Vector3 localPosition { get => si_pos; set => si_pos = value; }
        public Quaternion localRotation { get => si_rot; set => si_rot = value.normalized; }
        public Vector3 localScale { get => si_scale; set => si_scale = value; }

        public Vector3 position
        {
            get => si_parent is null ? si_pos : si_parent.TransformPoint(si_pos);
            set => si_pos = si_parent is null ? value : si_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => si_parent is null ? si_rot : si_parent.rotation * si_rot;
            set => si_rot = (si_parent is null ? value : Quaternion.Inverse(si_parent.rotation) * value).normalized;
        }

        public Vector3 lossyScale => si_parent is null ? si_scale : Vector3.Scale(si_parent.lossyScale, si_scale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Transform parent => si_parent;
        public Transform root { get { Transform t = this; while (t.si_parent is not null) t = t.si_parent; return t; } }
        public int childCount => si_children.Count;
        public Transform GetChild(int index) => si_children[index];
        /// <summary>
        /// Enumerates a snapshot, so every child is visited even if children are reparented during
        /// a foreach; Unity's enumerator walks the live child list by index and skips children in
        /// that case.
        /// </summary>
        public IEnumerator GetEnumerator() => si_children.ToArray().GetEnumerator();

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = si_pos + si_rot * Vector3.Scale(si_scale, position);
            return si_parent is null ? p : si_parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = si_parent is null ? position : si_parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(si_rot) * (p - si_pos);
            return new Vector3(Div(p.x, si_scale.x), Div(p.y, si_scale.y), Div(p.z, si_scale.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is not null && parent.si_destroyed) parent = null;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = si_go.activeInHierarchy;
            si_parent?.si_children.Remove(this);
            si_parent = parent;
            parent?.si_children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
                si_scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != si_go.activeInHierarchy) CoreRuntime.ActiveChanged(si_go, !was);
        }

        // Unity's Find: a direct child by name, or a path "a/b/c"; inactive children count too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.si_children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t is not null; t = t.si_parent)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        public int GetSiblingIndex() => si_parent is null ? 0 : si_parent.si_children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (si_parent is null) return;
            List<Transform> s = si_parent.si_children;
            s.Remove(this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
    }
}
