// Stand-in for UnityEngine.Transform: the hierarchy (parent, children, Find, GetChild) and the
// position, rotation and scale, local and in the world.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_pParent;
        internal readonly List<Transform> m_lChildren = new List<Transform>();
        Vector3 m_vLocalPosition = Vector3.zero;
        Quaternion m_qLocalRotation = Quaternion.identity;
        Vector3 m_vLocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_pParent; }
            set { SetParent(value, true); }
        }
        public Transform root { get { Transform t = this; while (t.m_pParent != null) t = t.m_pParent; return t; } }
        public int childCount { get { return m_lChildren.Count; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // Unity refuses, with an error, a new parent that is this transform or one of its
            // descendants; no such check is made here.
            if (newParent == m_pParent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool before = gameObject.activeInHierarchy;
            if (m_pParent != null) m_pParent.m_lChildren.Remove(this);
            else StandIn.Player.RemoveRoot(gameObject);
            m_pParent = newParent;
            if (newParent != null) newParent.m_lChildren.Add(this);
            else StandIn.Player.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
                m_vLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            StandIn.Player.ActiveChanged(gameObject, before);
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        /// <summary>The child at index; past the end the missing children of a live blank object are made blank,
        /// others throw as Unity does.</summary>
        public Transform GetChild(int index)
        {
            if (index >= m_lChildren.Count && (m_isDestroyed || !gameObject.m_isBlank)) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            while (index >= m_lChildren.Count) StandIn.Player.CreateBlank("GameObject", this);
            return m_lChildren[index];
        }

        /// <summary>The descendant at the '/'-separated path; the missing part of the path is made blank.</summary>
        public Transform Find(string path)
        {
            // Unity's Find returns null when a step is not found; here the result is never null,
            // since missing steps are created.
            Transform t = this;
            foreach (string step in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_lChildren)
                    if (c.name == step && !c.m_isDestroyed) { next = c; break; }
                t = next ?? StandIn.Player.CreateBlank(step, t).transform;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return m_lChildren.ToArray().GetEnumerator(); }

        public Vector3 localPosition { get { return m_vLocalPosition; } set { m_vLocalPosition = value; } }
        public Quaternion localRotation { get { return m_qLocalRotation; } set { m_qLocalRotation = value; } }
        public Vector3 localScale { get { return m_vLocalScale; } set { m_vLocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_qLocalRotation.eulerAngles; } set { m_qLocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_pParent == null ? m_vLocalPosition : m_pParent.TransformPoint(m_vLocalPosition); }
            set { m_vLocalPosition = m_pParent == null ? value : m_pParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_pParent == null ? m_qLocalRotation : m_pParent.rotation * m_qLocalRotation; }
            set { m_qLocalRotation = m_pParent == null ? value : Quaternion.Inverse(m_pParent.rotation) * value; }
        }
        public Vector3 lossyScale { get { return m_pParent == null ? m_vLocalScale : Vector3.Scale(m_pParent.lossyScale, m_vLocalScale); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }
        public void Rotate(Vector3 eulers) { m_qLocalRotation = m_qLocalRotation * Quaternion.Euler(eulers); }
    }
}
