// Plain stand-in for Unity's Vector3.
using System;

namespace UnityEngine {
    /// <summary>
    /// Has no == or !=, unlike Unity, whose == treats nearly equal vectors as equal.
    /// </summary>
    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
        public static Vector3 operator *(float f, Vector3 v) => v * f;
        public static Vector3 operator /(Vector3 v, float f) => new(v.x / f, v.y / f, v.z / f);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>
        /// The unsigned angle in degrees, from 0 to 180.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to) {
            // Has no zero-length check, unlike Unity, which returns 0 in that case.
            float cos = Mathf.Clamp(Dot(from, to) / (from.magnitude * to.magnitude), -1f, 1f);
            return (float)(Math.Acos(cos) * 180.0 / Math.PI);
        }

        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis) {
            float angle = Angle(from, to);
            return Dot(axis, Cross(from, to)) < 0 ? -angle : angle;
        }

        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) {
            // Has no zero-normal check, unlike Unity, which returns the vector unchanged in that
            // case.
            return vector - planeNormal * (Dot(vector, planeNormal) / planeNormal.sqrMagnitude);
        }
    }
}
