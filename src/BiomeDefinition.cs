using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    public class BiomeDefinition : ScriptableObject {
        /// <summary>
        /// The lowest and highest height of the biome's tiles, in steps.
        /// </summary>
        [field: SerializeField] public Vector2Int BiomeHeightRange { get; }
        [field: SerializeField, Range(0, 1)] public float Temperature { get; }
        [field: SerializeField, Range(0, 1)] public float Moisture { get; }
        [field: SerializeField] public Material SurfaceMaterial { get; }
        [field: SerializeField] public BiomePopulator Populator { get; }
    }
}
