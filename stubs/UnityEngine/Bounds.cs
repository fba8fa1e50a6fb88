// Plain stand-in for Unity's Bounds: only the centre is kept.
namespace UnityEngine {
    public struct Bounds {
        public Vector3 center;
    }
}
