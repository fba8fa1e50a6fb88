using System;
using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere.Tiles {
    public class HexTile {
        private readonly NetworkPlanet planet;

        public TileData Data { get; }
        public HexTile[] Neighbors { get; private set; } = Array.Empty<HexTile>();
        public bool IsDestroyed { get; set; }
        public Vector3 Position { get; private set; }
        public Quaternion Rotation { get; private set; }

        public HexTile(TileData data, NetworkPlanet planet) {
            Data = data;
            this.planet = planet;
        }

        public void SetNeighbors(HexTile[] neighbors) {
            Neighbors = neighbors;
        }

        /// <summary>
        /// Places the tile's top centre in world space, its base point pushed out by Height, with
        /// up along the tile's normal.
        /// </summary>
        public void RecalculateTransform() {
            Vector3 normal = Data.CenterPosition.normalized;
            Position = planet.transform.TransformPoint(Data.CenterPosition + normal * Data.Height);
            Rotation = planet.transform.rotation * Quaternion.FromToRotation(Vector3.up, normal);
        }
    }
}
