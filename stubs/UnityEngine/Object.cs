// Stand-in for the Unity engine, which cannot run here (not Unity's code): UnityEngine.Object with
// Unity's null for destroyed objects, Instantiate, Destroy and DontDestroyOnLoad.
namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public static implicit operator bool(Object _object)
        {
            return !ReferenceEquals(_object, null) && !_object.m_destroyed;
        }

        public static bool operator ==(Object _a, Object _b)
        {
            bool l_aLive = _a, l_bLive = _b;
            return (l_aLive && l_bLive) ? ReferenceEquals(_a, _b) : l_aLive == l_bLive;
        }

        public static bool operator !=(Object _a, Object _b)
        {
            return !(_a == _b);
        }

        public override bool Equals(object _other)
        {
            return ReferenceEquals(this, _other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies a GameObject's whole hierarchy at a world position and rotation, then wakes it.
        /// </summary>
        public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object
        {
            return Engine.Instantiate(_original as GameObject, null, _position, _rotation) as T;
        }

        /// <summary>
        /// Copies a GameObject's whole hierarchy under a parent, keeping its local placement.
        /// </summary>
        public static T Instantiate<T>(T _original, Transform _parent) where T : Object
        {
            return Engine.Instantiate(_original as GameObject, _parent, null, null) as T;
        }

        public static void Destroy(Object _object)
        {
            if (_object is GameObject l_gameObject && l_gameObject)
                l_gameObject.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object _object)
        {
            ((GameObject)_object).m_kept = true;
        }
    }
}
