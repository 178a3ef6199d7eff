// Stand-in for Unity's engine (UnityEngine): Quaternion. Not the real engine; plain and small.
using System;
using System.Globalization;

namespace UnityEngine
{
    // Unity's rotation: Euler angles in degrees, applied Z first, then X, then Y (extrinsic).
    public struct Quaternion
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

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
            double cx = Math.Cos(hx), sx = Math.Sin(hx);
            double cy = Math.Cos(hy), sy = Math.Sin(hy);
            double cz = Math.Cos(hz), sz = Math.Sin(hz);
            // qy * qx * qz
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        // Angles in degrees, each in [0, 360), read back in Unity's ZXY order.
        public Vector3 eulerAngles
        {
            get
            {
                double m12 = 2.0 * ((double)y * z - (double)w * x);
                double ex, ey, ez;
                if (Math.Abs(m12) < 0.999999)
                {
                    ex = Math.Asin(-m12);
                    ey = Math.Atan2(2.0 * ((double)x * z + (double)w * y), 1.0 - 2.0 * ((double)x * x + (double)y * y));
                    ez = Math.Atan2(2.0 * ((double)x * y + (double)w * z), 1.0 - 2.0 * ((double)x * x + (double)z * z));
                }
                else
                {
                    // Gimbal lock (x at +-90): all turn about one axis; Unity puts it in y and leaves z at 0.
                    double m01 = 2.0 * ((double)x * y - (double)w * z);
                    double m00 = 1.0 - 2.0 * ((double)y * y + (double)z * z);
                    ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
                    ey = m12 < 0 ? Math.Atan2(m01, m00) : Math.Atan2(-m01, m00);
                    ez = 0.0;
                }
                return new Vector3(MakePositive(ex), MakePositive(ey), MakePositive(ez));
            }
            set
            {
                this = Euler(value);
            }
        }

        static float MakePositive(double radians)
        {
            double degrees = radians * 180.0 / Math.PI % 360.0;
            if (degrees < 0.0)
            {
                degrees += 360.0;
            }
            // Adding 0 turns -0 into 0.
            float result = (float)degrees + 0f;
            return result >= 360f ? 0f : result;
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float sqr = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
            if (sqr == 0f)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / sqr, -rotation.y / sqr, -rotation.z / sqr, rotation.w / sqr);
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        // The rotation whose forward (z) looks along view and whose up is as close to up as possible.
        // A zero view gives identity; a view parallel to up turns forward onto view by the shortest arc.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f == Vector3.zero)
            {
                // Unity also logs that the viewing vector is zero. This stub returns without a
                // message.
                return identity;
            }
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.magnitude < 0.00001f)
            {
                return FromForward(f);
            }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromAxes(r, u, f);
        }

        public void SetLookRotation(Vector3 view, Vector3 up)
        {
            this = LookRotation(view, up);
        }

        // Shortest-arc rotation from (0, 0, 1) onto the unit vector f.
        static Quaternion FromForward(Vector3 f)
        {
            Vector3 axis = Vector3.Cross(Vector3.forward, f);
            float axisLength = axis.magnitude;
            if (axisLength < 0.00001f)
            {
                return f.z > 0f ? identity : new Quaternion(0f, 1f, 0f, 0f);
            }
            double angle = Math.Atan2(axisLength, f.z);
            float s = (float)Math.Sin(angle / 2.0) / axisLength;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(angle / 2.0));
        }

        // Rotation matrix with columns r, u, f to quaternion.
        static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
        {
            float m00 = r.x, m01 = u.x, m02 = f.x;
            float m10 = r.y, m11 = u.y, m12 = f.y;
            float m20 = r.z, m21 = u.z, m22 = f.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return q;
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        // Rotates the point by the rotation (Unity's formula).
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2f;
            float y = rotation.y * 2f;
            float z = rotation.z * 2f;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;

            Vector3 res;
            res.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return res;
        }

        // Same rotation when the dot product is within 1e-6 of 1, as Unity.
        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1f - 0.000001f; }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public override bool Equals(object other)
        {
            return other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        }

        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
