// Stand-in for the Unity engine, which cannot run here (not Unity's code): Vector2, Vector3,
// Quaternion, Color and Mathf with Unity's meaning; System.Numerics does the quaternion work.
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float _x, float _y) { x = _x; y = _y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y); } }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float l_m = magnitude; return l_m > 1e-5f ? this * (1f / l_m) : zero; } }

        public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
        public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
        public static Vector3 operator *(Vector3 _a, float _f) { return new Vector3(_a.x * _f, _a.y * _f, _a.z * _f); }
        public static Vector3 operator *(float _f, Vector3 _a) { return _a * _f; }
        public override string ToString() { return $"({x:0.0}, {y:0.0}, {z:0.0})"; }

        internal N.Vector3 ToNumerics() { return new N.Vector3(x, y, z); }
        internal static Vector3 From(N.Vector3 _v) { return new Vector3(_v.X, _v.Y, _v.Z); }
    }

    public struct Quaternion
    {
        private N.Quaternion m_value;

        private Quaternion(N.Quaternion _value) { m_value = _value; }

        public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }

        /// <summary>
        /// Degrees; Z first, then X, then Y, as in Unity.
        /// </summary>
        public static Quaternion Euler(float _x, float _y, float _z)
        {
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(_y * Mathf.Deg2Rad, _x * Mathf.Deg2Rad, _z * Mathf.Deg2Rad));
        }

        /// <summary>
        /// The rotation that turns +Z to _forward and keeps +Y as close to _upwards as it can.
        /// </summary>
        public static Quaternion LookRotation(Vector3 _forward, Vector3 _upwards)
        {
            // A zero _forward, or one parallel to _upwards, gives a NaN rotation in this stub;
            // Unity instead logs a message and returns a usable rotation, which is identity for a
            // zero vector.
            N.Vector3 l_z = N.Vector3.Normalize(_forward.ToNumerics());
            N.Vector3 l_x = N.Vector3.Normalize(N.Vector3.Cross(_upwards.ToNumerics(), l_z));
            N.Vector3 l_y = N.Vector3.Cross(l_z, l_x);
            var l_basis = new N.Matrix4x4(l_x.X, l_x.Y, l_x.Z, 0f, l_y.X, l_y.Y, l_y.Z, 0f, l_z.X, l_z.Y, l_z.Z, 0f, 0f, 0f, 0f, 1f);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(l_basis));
        }

        public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t)
        {
            return new Quaternion(N.Quaternion.Lerp(_a.m_value, _b.m_value, Mathf.Clamp(_t, 0f, 1f)));
        }

        public static Quaternion Inverse(Quaternion _q) { return new Quaternion(N.Quaternion.Inverse(_q.m_value)); }
        public static Quaternion operator *(Quaternion _a, Quaternion _b) { return new Quaternion(N.Quaternion.Concatenate(_b.m_value, _a.m_value)); }
        public static Vector3 operator *(Quaternion _q, Vector3 _v) { return Vector3.From(N.Vector3.Transform(_v.ToNumerics(), _q.m_value)); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float _r, float _g, float _b, float _a = 1f) { r = _r; g = _g; b = _b; a = _a; }

        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f); } }
        public static Color green { get { return new Color(0f, 1f, 0f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92f, 0.016f); } }

        public static Color Lerp(Color _a, Color _b, float _t)
        {
            _t = Mathf.Clamp(_t, 0f, 1f);
            return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(System.Math.PI / 180.0);

        public static float Sin(float _f) { return (float)System.Math.Sin(_f); }
        public static float Clamp(float _value, float _min, float _max) { return _value < _min ? _min : (_value > _max ? _max : _value); }
        public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp(_t, 0f, 1f); }
        public static int RoundToInt(float _f) { return (int)System.Math.Round(_f); }
    }
}
