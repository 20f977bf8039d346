// Stand-in for the Unity engine, which cannot run here (not Unity's code): GameObject, Component,
// Behaviour and MonoBehaviour. Awake, Start, Update and OnCollisionEnter are called by Engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        public string name;
        private bool m_activeSelf = true;
        internal bool m_kept;
        internal bool m_isAsset;
        internal readonly List<Component> m_components = new List<Component>();
        private readonly Transform m_transform;

        public GameObject(string _name)
        {
            name = _name;
            m_transform = new Transform { m_gameObject = this };
            Engine.s_objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); } }
        internal GameObject Root { get { return m_transform.parent == null ? this : m_transform.parent.gameObject.Root; } }

        /// <summary>
        /// Only the flag changes in this stub; Unity also calls OnEnable or OnDisable on the
        /// behaviours of the object and its children.
        /// </summary>
        public void SetActive(bool _value)
        {
            m_activeSelf = _value;
        }

        /// <summary>
        /// Here no Awake or OnEnable runs when a component is added, unlike Unity, which calls them
        /// at once on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T l_component = new T { m_gameObject = this };
            m_components.Add(l_component);
            return l_component;
        }

        public T GetComponent<T>()
        {
            foreach (Component l_component in m_components)
                if (l_component is T l_found)
                    return l_found;
            return default;
        }

        /// <summary>
        /// This object, then its children depth first; inactive objects are skipped, as in Unity.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default;
            T l_found = GetComponent<T>();
            for (int i = 0; l_found == null && i < m_transform.m_children.Count; ++i)
                l_found = m_transform.m_children[i].gameObject.GetComponentInChildren<T>();
            return l_found;
        }

        internal void DestroyNow()
        {
            foreach (Transform l_child in m_transform.m_children.ToArray())
                l_child.gameObject.DestroyNow();
            foreach (Component l_component in m_components)
                l_component.m_destroyed = true;
            if (m_transform.parent != null)
                m_transform.parent.m_children.Remove(m_transform);
            m_transform.m_destroyed = true;
            m_destroyed = true;
            Engine.s_objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field in the stub, so setting it runs no OnEnable or OnDisable, unlike
        /// Unity's property.
        /// </summary>
        public bool enabled = true;
        internal bool m_awoken;
        internal bool m_started;
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
