// Stand-in of the Unity engine's value types (UnityEngine), for running these scripts without Unity.
// Only the members the scripts call; the math is real, done with System.Numerics where it can be.
using System;
using Num = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal Num.Vector3 N => new(x, y, z);

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 forward => new(0, 0, 1);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => Normalize(this);
        public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    }

    public struct Quaternion
    {
        Num.Quaternion q;
        Quaternion(Num.Quaternion q) { this.q = q; }
        internal Num.Quaternion N => q;

        public static Quaternion identity => new(Num.Quaternion.Identity);

        // Unity turns about z, then x, then y: the same order as yaw-pitch-roll.
        public static Quaternion Euler(float x, float y, float z) =>
            new(Num.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public static Quaternion LookRotation(Vector3 forward)
        {
            var f = forward.normalized;
            if (f == Vector3.zero) return identity;
            var r = new Vector3(Num.Vector3.Normalize(Num.Vector3.Cross(Vector3.up.N, f.N)));
            if (r == Vector3.zero) r = new Vector3(1, 0, 0);
            var u = new Vector3(Num.Vector3.Cross(f.N, r.N));
            return new(Num.Quaternion.CreateFromRotationMatrix(new Num.Matrix4x4(
                r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1)));
        }

        internal static Quaternion Inverse(Quaternion a) => new(Num.Quaternion.Inverse(a.q));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(Num.Quaternion.Concatenate(b.q, a.q));
        public static Vector3 operator *(Quaternion a, Vector3 v) => new(Num.Vector3.Transform(v.N, a.q));
    }

    /// <summary>Column-vector convention as in Unity, kept as the transposed row-vector System.Numerics matrix.</summary>
    public struct Matrix4x4
    {
        Num.Matrix4x4 m;
        Matrix4x4(Num.Matrix4x4 m) { this.m = m; }

        public static Matrix4x4 identity => new(Num.Matrix4x4.Identity);

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) =>
            new(Num.Matrix4x4.CreateScale(s.N) * Num.Matrix4x4.CreateFromQuaternion(q.N) * Num.Matrix4x4.CreateTranslation(pos.N));
        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) => this = TRS(pos, q, s);

        public Vector3 lossyScale => new(new Vector3(m.M11, m.M12, m.M13).magnitude,
            new Vector3(m.M21, m.M22, m.M23).magnitude, new Vector3(m.M31, m.M32, m.M33).magnitude);

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new(b.m * a.m);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public static float Abs(float f) => MathF.Abs(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static readonly System.Random random = new();
        /// <summary>max is exclusive.</summary>
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
        /// <summary>max is inclusive.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)random.NextDouble();
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Plane
    {
        Vector3 normal;
        float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Num.Vector3.Dot(normal.N, inPoint.N);
        }

        public bool Raycast(Ray ray, out float enter)
        {
            float along = Num.Vector3.Dot(ray.direction.N, normal.N);
            float from = -Num.Vector3.Dot(ray.origin.N, normal.N) - distance;
            enter = MathF.Abs(along) < 1e-6f ? 0 : from / along;
            return MathF.Abs(along) >= 1e-6f && enter > 0;
        }
    }
}
