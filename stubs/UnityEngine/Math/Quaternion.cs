// Stand-in for Unity's Quaternion: a mutable rotation struct with Unity's Euler order (Z, then X, then Y), in degrees.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion
    {
        const float kEpsilon = 1e-06f;
        const double kDeg2Rad = Math.PI / 180.0;
        const double kRad2Deg = 180.0 / Math.PI;

        public float x;
        public float y;
        public float z;
        public float w;

        internal Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>
        /// The rotation as Euler angles in degrees, each in 0..360, in Unity's order: applying
        /// Euler(result.x, result.y, result.z) gives this rotation back.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
                if (n < 1e-12)
                    return Vector3.zero;
                qx /= n; qy /= n; qz /= n; qw /= n;

                // The rotation matrix's terms that the Y * X * Z product leaves readable.
                double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
                double m01 = 2.0 * (qx * qy - qw * qz);
                double m02 = 2.0 * (qx * qz + qw * qy);
                double m10 = 2.0 * (qx * qy + qw * qz);
                double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
                double m12 = 2.0 * (qy * qz - qw * qx);
                double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);

                double sinX = -m12;
                double ex, ey, ez;
                if (sinX >= 1.0 - 1e-6)
                {
                    // Looking straight down: y and z turn about the same axis, so z is put to 0.
                    ex = Math.PI / 2.0;
                    ey = Math.Atan2(m01, m00);
                    ez = 0.0;
                }
                else if (sinX <= -1.0 + 1e-6)
                {
                    ex = -Math.PI / 2.0;
                    ey = Math.Atan2(-m01, m00);
                    ez = 0.0;
                }
                else
                {
                    ex = Math.Asin(sinX);
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                return new Vector3(Wrap360(ex * kRad2Deg), Wrap360(ey * kRad2Deg), Wrap360(ez * kRad2Deg));
            }
        }

        static float Wrap360(double degrees)
        {
            float a = (float)(degrees % 360.0);
            if (a < 0f)
                a += 360f;
            if (a >= 360f)
                a -= 360f;
            return a;
        }

        /// <summary>Rotates z degrees around the z axis, then x degrees around the x axis, then y degrees around the y axis.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * kDeg2Rad * 0.5, hy = y * kDeg2Rad * 0.5, hz = z * kDeg2Rad * 0.5;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);

            // qy * qx: (0, sy, 0, cy) * (sx, 0, 0, cx)
            double ax = cy * sx;
            double ay = sy * cx;
            double az = -sy * sx;
            double aw = cy * cx;

            // (qy * qx) * qz with qz = (0, 0, sz, cz)
            return new Quaternion(
                (float)(ax * cz + ay * sz),
                (float)(ay * cz - ax * sz),
                (float)(aw * sz + az * cz),
                (float)(aw * cz - az * sz));
        }

        /// <summary>A rotation of angle degrees around axis; identity when the axis is zero.</summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double ax = axis.x, ay = axis.y, az = axis.z;
            double mag = Math.Sqrt(ax * ax + ay * ay + az * az);
            if (mag < 1e-6)
                return identity;
            double half = angle * kDeg2Rad * 0.5;
            double s = Math.Sin(half) / mag;
            return new Quaternion((float)(ax * s), (float)(ay * s), (float)(az * s), (float)Math.Cos(half));
        }

        /// <summary>The shortest rotation that turns fromDirection onto toDirection.</summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = Vector3.Normalize(fromDirection);
            Vector3 to = Vector3.Normalize(toDirection);
            if (from == Vector3.zero || to == Vector3.zero)
                return identity;

            double d = (double)from.x * to.x + (double)from.y * to.y + (double)from.z * to.z;
            if (d < -1.0 + 1e-6)
            {
                // Opposite directions: half a turn around any axis at right angles to from.
                Vector3 axis = Vector3.OrthoNormal(from);
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            double cx = (double)from.y * to.z - (double)from.z * to.y;
            double cy = (double)from.z * to.x - (double)from.x * to.z;
            double cz = (double)from.x * to.y - (double)from.y * to.x;
            double cw = 1.0 + d;
            double n = Math.Sqrt(cx * cx + cy * cy + cz * cz + cw * cw);
            return new Quaternion((float)(cx / n), (float)(cy / n), (float)(cz / n), (float)(cw / n));
        }

        /// <summary>The rotation that undoes this one.</summary>
        internal static Quaternion Inverse(Quaternion rotation)
        {
            float n = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
            if (n == 0f)
                return rotation;
            float k = 1f / n;
            return new Quaternion(-rotation.x * k, -rotation.y * k, -rotation.z * k, rotation.w * k);
        }

        /// <summary>Applies rhs first, then lhs.</summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>Rotates the point.</summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f;
            float y2 = rotation.y * 2f;
            float z2 = rotation.z * 2f;
            float xx = rotation.x * x2;
            float yy = rotation.y * y2;
            float zz = rotation.z * z2;
            float xy = rotation.x * y2;
            float xz = rotation.x * z2;
            float yz = rotation.y * z2;
            float wx = rotation.w * x2;
            float wy = rotation.w * y2;
            float wz = rotation.w * z2;

            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
        }

        /// <summary>True when the rotations are (almost) the same, as Unity compares them by their dot product.</summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z + lhs.w * rhs.w > 1f - kEpsilon;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            if (!(other is Quaternion))
                return false;
            Quaternion q = (Quaternion)other;
            return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
