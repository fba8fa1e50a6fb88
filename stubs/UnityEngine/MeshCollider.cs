// Plain stand-in for Unity's MeshCollider: it holds a mesh and does no physics.
namespace UnityEngine {
    public class MeshCollider : Component {
        public Mesh sharedMesh { get; set; }
    }
}
