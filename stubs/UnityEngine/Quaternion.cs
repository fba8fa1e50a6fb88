// Plain stand-in for Unity's Quaternion: a unit quaternion (x, y, z, w).
using System;

namespace UnityEngine {
    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            Vector3 axis = new(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(axis, v);
            return v + q.w * t + Vector3.Cross(axis, t);
        }

        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

        /// <summary>
        /// The shortest rotation that turns from's direction into to's; opposite directions turn
        /// half a circle about any axis at right angles to from.
        /// </summary>
        public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
            from = from.normalized;
            to = to.normalized;
            Vector3 axis = Vector3.Cross(from, to);
            float w = 1f + Vector3.Dot(from, to);
            if (w < 1e-6f) {
                axis = Vector3.Cross(from, Math.Abs(from.x) < 0.9f ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0));
                w = 0;
            }
            float length = (float)Math.Sqrt(axis.sqrMagnitude + w * w);
            return new(axis.x / length, axis.y / length, axis.z / length, w / length);
        }
    }
}
