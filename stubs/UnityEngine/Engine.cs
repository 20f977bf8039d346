// Stand-in for the Unity engine, which cannot run here (not Unity's code): the engine's own loop,
// driven by the host (play/ and the tests). Scenes are registered in build order and load at the end
// of a frame; Awake, Start, Update and OnCollisionEnter are called by reflection; each frame of a
// fixed 1/60 s moves the bodies and reports the boxes that start to overlap; Instantiate copies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<(string Name, Action Build)> s_scenes = new List<(string Name, Action Build)>();
        internal static int s_pendingScene = -1;
        private static HashSet<(BoxCollider, BoxCollider)> s_contacts = new HashSet<(BoxCollider, BoxCollider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }
        public static string SceneName { get; private set; }

        /// <summary>
        /// Destroys every object, kept ones and assets too, and forgets the scenes, axes and random
        /// sequence, so that a new game starts from nothing.
        /// </summary>
        public static void Reset(int _seed)
        {
            foreach (GameObject l_object in s_objects.ToArray())
                if (l_object)
                    l_object.DestroyNow();
            s_scenes.Clear();
            s_pendingScene = -1;
            s_contacts.Clear();
            Input.s_axes.Clear();
            Random.s_random = new System.Random(_seed);
            QuitRequested = false;
            SceneName = null;
        }

        public static void AddScene(string _name, Action _build)
        {
            s_scenes.Add((_name, _build));
        }

        public static void SetAxis(string _axisName, float _value)
        {
            Input.s_axes[_axisName] = _value;
        }

        /// <summary>
        /// Makes a built hierarchy a prefab: an asset that never runs or collides and outlives loads.
        /// </summary>
        public static GameObject MakeAsset(GameObject _root)
        {
            _root.m_isAsset = true;
            return _root;
        }

        /// <summary>
        /// The components of type T on scene objects, active or not, in creation order.
        /// </summary>
        public static List<T> Find<T>()
        {
            var l_found = new List<T>();
            foreach (GameObject l_object in s_objects)
                if (!l_object.Root.m_isAsset)
                    foreach (Component l_component in l_object.m_components)
                        if (l_component is T l_match)
                            l_found.Add(l_match);
            return l_found;
        }

        public static void RunFrames(int _count)
        {
            for (int i = 0; i < _count && !QuitRequested; ++i)
            {
                List<Behaviour> l_behaviours = Find<Behaviour>();
                foreach (Behaviour l_behaviour in l_behaviours)
                {
                    if (!l_behaviour || !l_behaviour.gameObject.activeInHierarchy)
                        continue;
                    Awake(l_behaviour);
                    if (l_behaviour.enabled && !l_behaviour.m_started)
                    {
                        l_behaviour.m_started = true;
                        Call(l_behaviour, "Start");
                    }
                }
                foreach (Behaviour l_behaviour in l_behaviours)
                    if (l_behaviour && l_behaviour.gameObject.activeInHierarchy && l_behaviour.enabled && l_behaviour.m_started)
                        Call(l_behaviour, "Update");
                StepPhysics();
                LoadPending();
            }
        }

        /// <summary>
        /// Loads the scene asked for, if any: destroys every object not kept, builds the scene, then
        /// wakes its objects in creation order.
        /// </summary>
        public static void LoadPending()
        {
            if (s_pendingScene < 0)
                return;
            (string Name, Action Build) l_scene = s_scenes[s_pendingScene];
            s_pendingScene = -1;
            foreach (GameObject l_object in s_objects.ToArray())
                if (l_object && !l_object.Root.m_isAsset && !l_object.Root.m_kept)
                    l_object.DestroyNow();
            int l_first = s_objects.Count;
            l_scene.Build();
            SceneName = l_scene.Name;
            WakeFrom(l_first);
        }

        internal static GameObject Instantiate(GameObject _original, Transform _parent, Vector3? _position, Quaternion? _rotation)
        {
            int l_first = s_objects.Count;
            var l_copies = new Dictionary<Object, Object>();
            GameObject l_copy = CopyTree(_original, _parent, l_copies);
            foreach (KeyValuePair<Object, Object> l_pair in l_copies)
                if (l_pair.Key is Component l_source && !(l_source is Transform))
                    CopyFields(l_source, (Component)l_pair.Value, l_copies);
            if (_position.HasValue)
            {
                l_copy.transform.position = _position.Value;
                l_copy.transform.rotation = _rotation.Value;
            }
            WakeFrom(l_first);
            return l_copy;
        }

        private static GameObject CopyTree(GameObject _source, Transform _parent, Dictionary<Object, Object> _copies)
        {
            var l_copy = new GameObject(_source.name);
            l_copy.SetActive(_source.activeSelf);
            l_copy.transform.SetParentLocal(_parent);
            l_copy.transform.localPosition = _source.transform.localPosition;
            l_copy.transform.localRotation = _source.transform.localRotation;
            l_copy.transform.localScale = _source.transform.localScale;
            _copies[_source] = l_copy;
            _copies[_source.transform] = l_copy.transform;
            foreach (Component l_component in _source.m_components)
            {
                var l_new = (Component)Activator.CreateInstance(l_component.GetType());
                l_new.m_gameObject = l_copy;
                l_copy.m_components.Add(l_new);
                _copies[l_component] = l_new;
            }
            foreach (Transform l_child in _source.transform.m_children)
                CopyTree(l_child.gameObject, l_copy.transform, _copies);
            return l_copy;
        }

        /// <summary>
        /// Copies the serialized fields (public or [SerializeField]); references to objects inside the
        /// copied hierarchy point at their copies.
        /// </summary>
        private static void CopyFields(Component _source, Component _copy, Dictionary<Object, Object> _copies)
        {
            for (Type l_type = _source.GetType(); l_type != typeof(Component); l_type = l_type.BaseType)
                foreach (FieldInfo l_field in l_type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (l_field.IsPublic || l_field.IsDefined(typeof(SerializeField)))
                    {
                        object l_value = l_field.GetValue(_source);
                        l_field.SetValue(_copy, l_value is Object l_object && _copies.TryGetValue(l_object, out Object l_mapped) ? l_mapped : l_value);
                    }
        }

        /// <summary>
        /// Awake, once, for the behaviours of the active objects created from index _first on; an
        /// inactive object's behaviours wake when the frame loop first finds them active.
        /// </summary>
        private static void WakeFrom(int _first)
        {
            for (int i = _first; i < s_objects.Count; ++i)
                if (s_objects[i].activeInHierarchy)
                    foreach (Component l_component in s_objects[i].m_components.ToArray())
                        if (l_component is Behaviour l_behaviour)
                            Awake(l_behaviour);
        }

        private static void Awake(Behaviour _behaviour)
        {
            if (!_behaviour.m_awoken)
            {
                _behaviour.m_awoken = true;
                Call(_behaviour, "Awake");
            }
        }

        /// <summary>
        /// Moves each body that is not kinematic by its velocity, then calls OnCollisionEnter on both
        /// sides of each pair of boxes that starts to overlap while one of them has such a body.
        /// </summary>
        private static void StepPhysics()
        {
            foreach (Rigidbody l_body in Find<Rigidbody>())
                if (!l_body.isKinematic && l_body.gameObject.activeInHierarchy)
                    l_body.transform.position = l_body.transform.position + l_body.velocity * Time.deltaTime;

            List<BoxCollider> l_boxes = Find<BoxCollider>().FindAll(_box => _box.gameObject.activeInHierarchy);
            var l_contacts = new HashSet<(BoxCollider, BoxCollider)>();
            var l_started = new List<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < l_boxes.Count; ++i)
                for (int j = i + 1; j < l_boxes.Count; ++j)
                    if ((IsMoving(l_boxes[i]) || IsMoving(l_boxes[j])) && Overlap(l_boxes[i], l_boxes[j]))
                    {
                        l_contacts.Add((l_boxes[i], l_boxes[j]));
                        if (!s_contacts.Contains((l_boxes[i], l_boxes[j])))
                            l_started.Add((l_boxes[i], l_boxes[j]));
                    }
            s_contacts = l_contacts;

            foreach ((BoxCollider l_a, BoxCollider l_b) in l_started)
            {
                Touch(l_a, l_b);
                Touch(l_b, l_a);
            }
        }

        private static bool IsMoving(BoxCollider _box)
        {
            Rigidbody l_body = _box.GetComponent<Rigidbody>();
            return l_body != null && !l_body.isKinematic;
        }

        private static bool Overlap(BoxCollider _a, BoxCollider _b)
        {
            Vector3 l_distance = _a.transform.position - _b.transform.position;
            Vector3 l_reach = (_a.size + _b.size) * 0.5f;
            return Math.Abs(l_distance.x) < l_reach.x && Math.Abs(l_distance.y) < l_reach.y && Math.Abs(l_distance.z) < l_reach.z;
        }

        private static void Touch(BoxCollider _self, BoxCollider _other)
        {
            foreach (Component l_component in _self.gameObject.m_components.ToArray())
                if (l_component is MonoBehaviour l_script && _self && _other)
                    Call(l_script, "OnCollisionEnter", new Collision(_other.gameObject));
        }

        private static void Call(Behaviour _behaviour, string _name, params object[] _args)
        {
            Type l_type = _behaviour.GetType();
            if (!s_methods.TryGetValue((l_type, _name), out MethodInfo l_method))
                s_methods[(l_type, _name)] = l_method = l_type.GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            l_method?.Invoke(_behaviour, BindingFlags.DoNotWrapExceptions, null, _args.Length == 0 ? null : _args, null);
        }
    }
}
