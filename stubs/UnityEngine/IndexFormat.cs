// Plain stand-in for Unity's IndexFormat.
namespace UnityEngine.Rendering {
    public enum IndexFormat {
        UInt16,
        UInt32
    }
}
