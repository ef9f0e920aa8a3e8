// Stand-in for UnityEngine.Quaternion: rotations with Unity's conventions (left-handed, Euler applies Z, then X, then Y).
using System;

namespace UnityEngine
{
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

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion l, Quaternion r) => new Quaternion(
            l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
            l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
            l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
            l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z, xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
            float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
            return new Vector3(
                (1f - 2f * (yy + zz)) * v.x + 2f * (xy - wz) * v.y + 2f * (xz + wy) * v.z,
                2f * (xy + wz) * v.x + (1f - 2f * (xx + zz)) * v.y + 2f * (yz - wx) * v.z,
                2f * (xz - wy) * v.x + 2f * (yz + wx) * v.y + (1f - 2f * (xx + yy)) * v.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = axis.normalized;
            if (axis == Vector3.zero)
            {
                return identity;
            }
            float half = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        public Vector3 eulerAngles
        {
            get
            {
                // Homogeneous rotation-matrix terms of R = Ry * Rx * Rz, valid for non-unit quaternions too.
                float xx = x * x, yy = y * y, zz = z * z, ww = w * w;
                float r00 = ww + xx - yy - zz, r11 = ww - xx + yy - zz, r22 = ww - xx - yy + zz;
                float r02 = 2f * (x * z + w * y), r10 = 2f * (x * y + w * z), r12 = 2f * (y * z - w * x), r20 = 2f * (x * z - w * y);
                float cos_x = MathF.Sqrt(r10 * r10 + r11 * r11);
                float ex = MathF.Atan2(-r12, cos_x), ey, ez;
                if (cos_x > 1E-04f * (xx + yy + zz + ww))
                {
                    ey = MathF.Atan2(r02, r22);
                    ez = MathF.Atan2(r10, r11);
                }
                else
                {
                    ey = MathF.Atan2(-r20, r00);
                    ez = 0f;
                }
                return new Vector3(Degrees360(ex), Degrees360(ey), Degrees360(ez));
            }
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = Dot(q, q);
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float d = Dot(a, b);
            if (d < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                d = -d;
            }
            if (d > 0.9995f)
            {
                return Blend(a, b, 1f - t, t);
            }
            float theta = MathF.Acos(d), s = MathF.Sin(theta);
            return Blend(a, b, MathF.Sin((1f - t) * theta) / s, MathF.Sin(t * theta) / s);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            return Blend(a, b, 1f - t, Dot(a, b) < 0f ? -t : t);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            // A zero forward quietly gives identity here; Unity also logs that the look rotation
            // viewing vector is zero.
            if (f == Vector3.zero)
            {
                return identity;
            }
            Vector3 r = Vector3.Cross(upwards, f);
            if (Vector3.SqrMagnitude(r) < 1E-12f)
            {
                // Forward and up are parallel: rotate forward (0, 0, 1) onto f by the shortest arc.
                Vector3 axis = Vector3.Cross(Vector3.forward, f);
                return Vector3.SqrMagnitude(axis) < 1E-12f ? (f.z > 0f ? identity : new Quaternion(0f, 1f, 0f, 0f))
                    : AngleAxis(MathF.Atan2(Vector3.Magnitude(axis), f.z) * Mathf.Rad2Deg, axis);
            }
            r = r.normalized;
            return FromBasis(r, Vector3.Cross(f, r), f);
        }

        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        static Quaternion Blend(Quaternion a, Quaternion b, float ka, float kb)
        {
            Quaternion q = new Quaternion(ka * a.x + kb * b.x, ka * a.y + kb * b.y, ka * a.z + kb * b.z, ka * a.w + kb * b.w);
            float n = MathF.Sqrt(Dot(q, q));
            return n < 1E-05f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        static float Degrees360(float radians)
        {
            float a = radians * Mathf.Rad2Deg % 360f;
            if (a < 0f)
            {
                a += 360f;
            }
            return a >= 360f ? a - 360f : a;
        }

        // Rotation whose matrix has the columns r, u, f (orthonormal).
        static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            float trace = r.x + u.y + f.z;
            if (trace > 0f)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float t = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
            return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, 0.25f * t, (r.y - u.x) / t);
        }
    }
}
