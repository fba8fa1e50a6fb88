// Plain stand-in for Unity's MeshFilter.
namespace UnityEngine {
    public class MeshFilter : Component {
        public Mesh sharedMesh { get; set; }
    }
}
