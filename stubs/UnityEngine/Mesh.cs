// Plain stand-in for Unity's Mesh: it keeps vertices, triangles per submesh and bounds. UVs,
// normals and colours are only for a renderer, so they are not kept.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine {
    public class Mesh : Object {
        private int[][] triangles = Array.Empty<int[]>();

        /// <summary>
        /// Only stored; unlike Unity, UInt16 sets no limit on vertex count here.
        /// </summary>
        public IndexFormat indexFormat { get; set; }
        public Vector3[] vertices { get; private set; } = Array.Empty<Vector3>();
        public int vertexCount => vertices.Length;
        public Bounds bounds { get; private set; }

        public int subMeshCount {
            get => triangles.Length;
            set => Array.Resize(ref triangles, value);
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();

        public void SetUVs(int channel, List<Vector2> uvs) { }

        public void SetNormals(List<Vector3> normals) { }

        public void SetColors(List<Color> colors) { }

        /// <summary>
        /// There is no index range check, which Unity makes against the vertex count.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles[submesh] = inTriangles.ToArray();

        public int[] GetTriangles(int submesh) => triangles[submesh] ?? Array.Empty<int>();

        public void RecalculateBounds() {
            if (vertices.Length == 0) {
                bounds = default;
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices) {
                min = new(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds { center = (min + max) / 2f };
        }

        public void RecalculateNormals() { }
    }
}
