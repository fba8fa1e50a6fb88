using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    public static class BiomeAssigner {
        /// <summary>
        /// Gives each entry its share of the tiles. Tile and biome pairs are taken nearest climate
        /// first, so a tile whose nearest biome is full goes to the nearest one with room. rng only
        /// breaks ties between equally near pairs.
        /// </summary>
        public static void AssignBiomesWithPercentages(List<TileData> tiles, BiomeEntry[] biomes, Dictionary<TileData, float> temperatures, Dictionary<TileData, float> moistures, System.Random rng) {
            float[] shares = new float[biomes.Length];
            float total = 0f;
            for (int i = 0; i < biomes.Length; i++) {
                total += biomes[i].Percentage;
                shares[i] = total;
            }

            // Rounding the running share keeps the counts adding up to the tile count.
            int[] room = new int[biomes.Length];
            int given = 0;
            for (int i = 0; i < biomes.Length; i++) {
                int upTo = Mathf.RoundToInt(tiles.Count * shares[i] / total);
                room[i] = upTo - given;
                given = upTo;
            }

            var pairs = new List<(TileData tile, int biome, float distance, double tieBreak)>(tiles.Count * biomes.Length);
            foreach (var tile in tiles) {
                for (int i = 0; i < biomes.Length; i++) {
                    float dt = temperatures[tile] - biomes[i].Biome.Temperature;
                    float dm = moistures[tile] - biomes[i].Biome.Moisture;
                    pairs.Add((tile, i, dt * dt + dm * dm, rng.NextDouble()));
                }
            }

            HashSet<TileData> assigned = new();
            foreach (var (tile, biome, _, _) in pairs.OrderBy(p => p.distance).ThenBy(p => p.tieBreak)) {
                if (room[biome] == 0 || !assigned.Add(tile)) continue;
                tile.Biome = biomes[biome].Biome;
                room[biome]--;
            }
        }
    }
}
