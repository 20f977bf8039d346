// Stand-in for the Unity engine, which cannot run here (not Unity's code): Transform. World position
// and rotation come through the parents (scale is kept but not applied to children).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        private Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition; }
            set { localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }

        /// <summary>
        /// Setting the parent keeps the world position and rotation, as in Unity.
        /// </summary>
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 l_position = position;
                Quaternion l_rotation = rotation;
                SetParentLocal(value);
                position = l_position;
                rotation = l_rotation;
            }
        }

        internal void SetParentLocal(Transform _parent)
        {
            if (m_parent != null)
                m_parent.m_children.Remove(this);
            m_parent = _parent;
            if (_parent != null)
                _parent.m_children.Add(this);
        }
    }
}
