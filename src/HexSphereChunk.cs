/*
 * Holds a spatial group of tiles and turns them into one mesh with a submesh per biome used on the
 * sphere. Each tile adds a raised fan for its top and a quad wall on every edge whose neighbour is
 * missing or lower. Rebuilds happen only while IsDirty is set, and each one destroys the previous
 * mesh and makes a new one, so the owning sphere reassigns its collider after every rebuild. Biome
 * order and submesh indices come from the owning sphere, which must supply them before the first
 * build.
 */
using System.Collections.Generic;
using ZenleVia.PlanetFactory.HexSphere.Tiles;
using UnityEngine;
using UnityEngine.Rendering;

namespace ZenleVia.PlanetFactory.HexSphere {
    /// <summary>
    /// Initialize fetches these two components, so they must exist on the object.
    /// </summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class HexSphereChunk : MonoBehaviour {
        /// <summary>
        /// Tiles live in this list only; the chunk keeps no other index by tile ID.
        /// </summary>
        private readonly List<HexTile> tiles = new();
        
        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;
        
        private HexSphere hexSphere;
        
        /// <summary>
        /// The mesh object changes on each rebuild, so holders must read it again afterwards.
        /// </summary>
        public Mesh Mesh => meshFilter.sharedMesh;
        /// <summary>
        /// Starts true so the first RebuildMesh call builds.
        /// </summary>
        public bool IsDirty { get; set; } = true;
        public IReadOnlyList<HexTile> Tiles => tiles.AsReadOnly();

        /// <summary>
        /// Must be called before RebuildMesh; materials arrive in the sphere's biome order, one per
        /// submesh.
        /// </summary>
        public void Initialize(HexSphere hexSphere, Material[] materials) {
            this.hexSphere = hexSphere;
            meshFilter = GetComponent<MeshFilter>();
            meshRenderer = GetComponent<MeshRenderer>();
            meshRenderer.sharedMaterials = materials;
        }

        public void AddTile(HexTile tile) {
            tiles.Add(tile);
            IsDirty = true;
        }

        public void RebuildMesh() {
            if (!IsDirty) return;
            // The old mesh is destroyed first because every rebuild allocates a new one.
            if (meshFilter.sharedMesh != null) Destroy(meshFilter.sharedMesh);
            if (tiles.Count == 0) {
                meshFilter.sharedMesh = null;
                return;
            }

            List<Vector3> vertices = new();
            List<Vector2> uvs = new();
            List<Vector3> normals = new();
            List<Color> colors = new();
            
            List<BiomeDefinition> usedBiomes = hexSphere.GetUsedBiomes();
            List<int>[] submeshTriangles = new List<int>[usedBiomes.Count];
            
            for (int i = 0; i < usedBiomes.Count; i++)
                submeshTriangles[i] = new List<int>();

            foreach (var tile in tiles) {
                // Destroyed tiles add no geometry, leaving a hole until a neighbour or this chunk
                // is rebuilt.
                if (tile.IsDestroyed) continue;
                
                int biomeIndex = hexSphere.GetBiomeIndex(tile.Data.Biome);
                if (biomeIndex < 0 || biomeIndex >= submeshTriangles.Length) continue;
                
                AddTileGeometry(tile, vertices, uvs, normals, submeshTriangles[biomeIndex], colors);
            }

            Mesh newMesh = new Mesh {
                name = "Chunk_" + name,
                indexFormat = vertices.Count > 65000 ? IndexFormat.UInt32 : IndexFormat.UInt16
            };
            newMesh.SetVertices(vertices);
            newMesh.SetUVs(0, uvs);
            newMesh.SetNormals(normals);
            newMesh.SetColors(colors);
            
            // One submesh per used biome, matching the renderer's material array; biomes absent
            // from this chunk get empty submeshes.
            newMesh.subMeshCount = usedBiomes.Count;
            for (int i = 0; i < usedBiomes.Count; i++) {
                newMesh.SetTriangles(submeshTriangles[i], i);
            }
            
            newMesh.RecalculateBounds();
            newMesh.RecalculateNormals();
            meshFilter.sharedMesh = newMesh;
            IsDirty = false;
        }

        private void AddTileGeometry(HexTile tile, List<Vector3> verts, List<Vector2> uvs, List<Vector3> normals, List<int> tris, List<Color> colors) {
            Vector3 dir = tile.Data.CenterPosition.normalized;
            // The top surface sits Height above the distance of the tile centre from the origin.
            float totalRadius = tile.Data.CenterPosition.magnitude + tile.Data.Height;
            Vector3 topCenter = dir * totalRadius;

            int centerIndex = verts.Count;
            int cornerCount = tile.Data.CornerVertices.Count;

            // Center
            verts.Add(topCenter);
            uvs.Add(new Vector2(0.5f, 0.5f));
            normals.Add(dir);
            colors.Add(Color.white);

            // Corner UVs lie on a circle of radius 0.45 around the UV centre.
            float insetScale = 0.45f;

            // Corners
            for (int i = 0; i < cornerCount; i++) {
                Vector3 cDir = tile.Data.CornerVertices[i].normalized;
                Vector3 cPos = cDir * totalRadius;
                verts.Add(cPos);
                colors.Add(Color.black);

                // Angles are spaced evenly by corner index; for a hexagon, corner 1 sits at 60°,
                // giving UV (0.725, 0.89).
                float angle = ((float)i / cornerCount) * Mathf.PI * 2f;
                Vector2 uv = new Vector2(0.5f + Mathf.Cos(angle) * insetScale, 0.5f + Mathf.Sin(angle) * insetScale);
                uvs.Add(uv);
                normals.Add(dir);
            }

            // Top Faces
            for (int i = 0; i < cornerCount; i++) {
                // Corner i is vertex centerIndex + 1 + i; the modulo closes the fan, so with six
                // corners and centerIndex 0 the last triangle is (0, 6, 1).
                int nextIdx = centerIndex + 1 + ((i + 1) % cornerCount);
                int idx = centerIndex + 1 + i;

                tris.Add(centerIndex);
                tris.Add(idx);
                tris.Add(nextIdx);
            }

            // Aprons (Side Walls)
            for (int i = 0; i < cornerCount; i++) {
                int nextI = (i + 1) % cornerCount;
                Vector3 v1Dir = tile.Data.CornerVertices[i].normalized;
                Vector3 v2Dir = tile.Data.CornerVertices[nextI].normalized;

                var neighbor = FindNeighborSharingEdge(tile, v1Dir, v2Dir);
                
                // If there is no neighbor on this edge, or it is lower, draw a wall.
                if (neighbor == null || neighbor.Data.Height < tile.Data.Height) {
                    // Equal heights get no wall, so only the higher tile on a shared edge walls
                    // it; with no neighbour, the wall drops to height 0.
                    float neighborHeight = (neighbor != null) ? neighbor.Data.Height : 0; 
                    // Uses this tile's centre distance as the base for both sides, not the
                    // neighbour's own centre distance.
                    float neighborRadius = tile.Data.CenterPosition.magnitude + neighborHeight;

                    Vector3 v1 = v1Dir * totalRadius;
                    Vector3 v2 = v2Dir * totalRadius;
                    Vector3 vBase1 = v1Dir * neighborRadius;
                    Vector3 vBase2 = v2Dir * neighborRadius;

                    // The face normal comes from the top edge crossed with the left downward edge.
                    Vector3 normal = Vector3.Cross(v2 - v1, vBase1 - v1).normalized;
                    
                    int s = verts.Count;
                    verts.Add(v1); uvs.Add(new Vector2(0, 1)); normals.Add(normal); colors.Add(Color.white);
                    verts.Add(v2); uvs.Add(new Vector2(1, 1)); normals.Add(normal); colors.Add(Color.white);
                    verts.Add(vBase2); uvs.Add(new Vector2(1, 0)); normals.Add(normal); colors.Add(Color.white);
                    verts.Add(vBase1); uvs.Add(new Vector2(0, 0)); normals.Add(normal); colors.Add(Color.white);

                    // Each wall is a quad of four fresh vertices split into two triangles.
                    tris.Add(s); tris.Add(s + 2); tris.Add(s + 1);
                    tris.Add(s); tris.Add(s + 3); tris.Add(s + 2);
                }
            }
        }
        
        /// <summary>
        /// Returns the first neighbour having a corner near each of the two given directions, or
        /// null if none does.
        /// </summary>
        private HexTile FindNeighborSharingEdge(HexTile tile, Vector3 c1Dir, Vector3 c2Dir) {
            // Compared on unit directions, so heights and radius don't affect the match.
            float tolerance = 0.01f; 
            foreach (var neighbor in tile.Neighbors) {
                bool matchA = false, matchB = false;
                foreach (var v in neighbor.Data.CornerVertices) {
                    if (Vector3.Distance(v.normalized, c1Dir) < tolerance) matchA = true;
                    if (Vector3.Distance(v.normalized, c2Dir) < tolerance) matchB = true;
                }
                if (matchA && matchB) return neighbor;
            }
            return null;
        }
    }
}
