/*
 * Holds one tile's generated geometry, neighbour IDs, biome and height offset; lists start empty
 * and height starts at zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    public class TileData {
        public int ID;
        public Vector3 CenterPosition;
        public List<Vector3> CornerVertices;
        public List<int> NeighbourIds;
        public float Height;
        public BiomeDefinition Biome;
        
        public TileData() {
            CornerVertices = new();
            NeighbourIds = new();
            Height = 0;
        }
    }
}
