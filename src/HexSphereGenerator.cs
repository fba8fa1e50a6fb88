using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    /// <summary>
    /// Builds a Goldberg sphere: an icosahedron whose triangles are split into four `subdivisions`
    /// times. Every vertex becomes a tile whose corners are the centres of the triangles around it.
    /// </summary>
    public class HexSphereGenerator {
        private static readonly int[] IcosahedronFaces = {
            0, 11, 5, 0, 5, 1, 0, 1, 7, 0, 7, 10, 0, 10, 11, 1, 5, 9, 5, 11, 4, 11, 10, 2, 10, 7, 6, 7, 1, 8,
            3, 9, 4, 3, 4, 2, 3, 2, 6, 3, 6, 8, 3, 8, 9, 4, 9, 5, 2, 4, 11, 6, 2, 10, 8, 6, 7, 9, 8, 1
        };

        private readonly List<Vector3> vertices = new();
        private readonly Dictionary<(int, int), int> midpoints = new();

        public List<TileData> Generate(int subdivisions, float radius) {
            vertices.Clear();
            midpoints.Clear();

            float t = (1f + (float)Math.Sqrt(5)) / 2f;
            foreach (var v in new Vector3[] {
                new(-1, t, 0), new(1, t, 0), new(-1, -t, 0), new(1, -t, 0), new(0, -1, t), new(0, 1, t),
                new(0, -1, -t), new(0, 1, -t), new(t, 0, -1), new(t, 0, 1), new(-t, 0, -1), new(-t, 0, 1)
            }) {
                vertices.Add(v.normalized);
            }

            List<int[]> faces = new();
            for (int i = 0; i < IcosahedronFaces.Length; i += 3)
                faces.Add(new[] { IcosahedronFaces[i], IcosahedronFaces[i + 1], IcosahedronFaces[i + 2] });

            for (int s = 0; s < subdivisions; s++) {
                List<int[]> split = new(faces.Count * 4);
                foreach (var f in faces) {
                    int ab = Midpoint(f[0], f[1]), bc = Midpoint(f[1], f[2]), ca = Midpoint(f[2], f[0]);
                    split.Add(new[] { f[0], ab, ca });
                    split.Add(new[] { f[1], bc, ab });
                    split.Add(new[] { f[2], ca, bc });
                    split.Add(new[] { ab, bc, ca });
                }
                faces = split;
            }

            List<TileData> tiles = vertices.Select((v, i) => new TileData { ID = i, CenterPosition = v * radius }).ToList();

            // Each triangle's centre is made once and handed to all three of its tiles, so shared
            // corners are the same Vector3.
            foreach (var f in faces) {
                Vector3 corner = (vertices[f[0]] + vertices[f[1]] + vertices[f[2]]).normalized * radius;
                foreach (int id in f) {
                    tiles[id].CornerVertices.Add(corner);
                    foreach (int other in f) {
                        if (other != id && !tiles[id].NeighbourIds.Contains(other)) tiles[id].NeighbourIds.Add(other);
                    }
                }
            }

            // Corners run by increasing signed angle around the normal, so the chunk's top fans
            // wind clockwise seen from outside.
            foreach (var tile in tiles) {
                Vector3 normal = tile.CenterPosition.normalized;
                Vector3 reference = Vector3.ProjectOnPlane(tile.CornerVertices[0], normal);
                tile.CornerVertices = tile.CornerVertices
                    .OrderBy(c => (Vector3.SignedAngle(reference, Vector3.ProjectOnPlane(c, normal), normal) + 360f) % 360f)
                    .ToList();
            }

            return tiles;
        }

        private int Midpoint(int a, int b) {
            var key = a < b ? (a, b) : (b, a);
            if (!midpoints.TryGetValue(key, out int index)) {
                index = vertices.Count;
                vertices.Add((vertices[a] + vertices[b]).normalized);
                midpoints[key] = index;
            }
            return index;
        }
    }
}
