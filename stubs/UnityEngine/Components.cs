// Stand-in for the Unity engine, which cannot run here (not Unity's code): the built-in components
// the scripts use (bodies, colliders, renderers, camera), the static services and the attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    /// <summary>
    /// An axis-aligned box of the given size around its object.
    /// </summary>
    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public class Collision
    {
        public Collision(GameObject _other) { gameObject = _other; }

        public GameObject gameObject { get; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This stub takes the first enabled camera on an active object and ignores tags, while
        /// Unity returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Engine.Find<Camera>().Find(_camera => _camera.enabled && _camera.gameObject.activeInHierarchy); } }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s in this stub, while Unity gives the measured time of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
    }

    public static class Random
    {
        internal static System.Random s_random = new System.Random(0);

        public static float Range(float _min, float _max) { return _min + (float)s_random.NextDouble() * (_max - _min); }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 l_point;
                do l_point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (l_point.magnitude > 1f);
                return l_point;
            }
        }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static float GetAxis(string _axisName) { return s_axes.TryGetValue(_axisName, out float l_value) ? l_value : 0f; }
    }

    public static class Application
    {
        public static void Quit() { Engine.QuitRequested = true; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string _header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float _min, float _max) { }
    }
}
