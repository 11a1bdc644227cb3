// Stand-in for UnityEngine's Quaternion (Unity engine math).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Unity's order: rotate around z, then x, then y (degrees).
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis.Normalize();
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = fromDirection.normalized;
            Vector3 to = toDirection.normalized;
            float dot = Vector3.Dot(from, to);
            if (dot < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, from);
                if (axis.sqrMagnitude < 1e-6f)
                {
                    axis = Vector3.Cross(Vector3.up, from);
                }
                return AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(from, to);
            var q = new Quaternion(c.x, c.y, c.z, 1f + dot);
            return Normalize(q);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-6f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public Vector3 eulerAngles
        {
            get
            {
                // Inverse of Euler(): q = Ry * Rx * Rz.
                double sinX = 2.0 * (w * x - y * z);
                double ex = Math.Abs(sinX) >= 1.0 ? Math.PI / 2 * Math.Sign(sinX) : Math.Asin(sinX);
                double ey = Math.Atan2(2.0 * (w * y + x * z), 1.0 - 2.0 * (x * x + y * y));
                double ez = Math.Atan2(2.0 * (w * z + x * y), 1.0 - 2.0 * (x * x + z * z));
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
            set => this = Euler(value);
        }

        private static float Wrap(double radians)
        {
            float d = (float)(radians * 180.0 / Math.PI);
            d %= 360f;
            if (d < 0f)
            {
                d += 360f;
            }
            return d;
        }

        public static Quaternion operator *(Quaternion l, Quaternion r) => new Quaternion(
            l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
            l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
            l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
            l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        /// <summary>
        /// HashCode.Combine is seeded per process, so these hashes differ between runs, unlike
        /// Unity's, which are fixed by the field values.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => FormattableString.Invariant($"({x:F5}, {y:F5}, {z:F5}, {w:F5})");
    }
}
