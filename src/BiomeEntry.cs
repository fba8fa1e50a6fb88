using System;

namespace ZenleVia.PlanetFactory.HexSphere {
    [Serializable]
    public class BiomeEntry {
        public BiomeDefinition Biome;
        /// <summary>
        /// The biome's share of the planet's tiles, against the sum over all entries.
        /// </summary>
        public float Percentage;
    }
}
