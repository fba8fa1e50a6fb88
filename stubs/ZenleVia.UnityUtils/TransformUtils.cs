// Plain stand-in for the maker's helper library, which can't be had.
using UnityEngine;

namespace ZenleVia.UnityUtils.Common {
    public static class TransformUtils {
        /// <summary>
        /// The centre of the target's mesh bounds, in world space unless local is true; the
        /// target's position when it has no mesh.
        /// </summary>
        public static Vector3 GetObjectCenter(Transform target, bool local) {
            Mesh mesh = target.GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh == null) return target.position;
            return local ? mesh.bounds.center : target.TransformPoint(mesh.bounds.center);
        }
    }
}
