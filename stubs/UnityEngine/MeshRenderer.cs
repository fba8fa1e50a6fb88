// Plain stand-in for Unity's MeshRenderer: it holds materials and draws nothing.
using System;

namespace UnityEngine {
    public class MeshRenderer : Component {
        public Material[] sharedMaterials { get; set; } = Array.Empty<Material>();

        public Material sharedMaterial {
            get => sharedMaterials[0];
            set => sharedMaterials = new[] { value };
        }
    }
}
