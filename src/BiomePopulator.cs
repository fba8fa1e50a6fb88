using System;
using ZenleVia.PlanetFactory.HexSphere.Tiles;
using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    public class BiomePopulator : ScriptableObject {
        [SerializeField] private GameObject[] prefabs = Array.Empty<GameObject>();
        [SerializeField, Range(0, 1)] private float chance = 0.1f;

        /// <summary>
        /// Draws from rng in a fixed order, so every peer places the same objects.
        /// </summary>
        public void Populate(HexTile tile, NetworkPlanet planet, System.Random rng) {
            if (rng.NextDouble() >= chance) return;
            Instantiate(prefabs[rng.Next(prefabs.Length)], tile.Position, tile.Rotation, planet.transform);
        }
    }
}
