/*
 * Builds a planet surface of tiles and keeps it queryable and drawable. NetworkInitializeComponent
 * fills the tile dictionary from the generator output. GenerateComponent needs that dictionary: it
 * samples noise into heights and biomes, links each tile to its angle-ordered neighbours, then
 * groups tiles by position into chunk objects that carry meshes and colliders.
 * PostGenerateComponent then runs biome populators spread over several frames. Later tile edits go
 * through RefreshTileVisuals, which only marks chunks dirty, and LateUpdate rebuilds them. Lookup
 * helpers find tiles by ID, by biome, by neighbourhood depth or by nearest direction to a world
 * point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenleVia.PlanetFactory.HexSphere.Tiles;
using ZenleVia.UnityUtils.Common;
using ZenleVia.UnityUtils.Common.Attributes;
using Unity.Netcode;
using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    
    public class HexSphere : NetworkBehaviour, IPlanetComponent {
        
        [Header("Generation Settings")]
        [SerializeField, Range(0, 10)] private int subdivisions = 3;
        /// <summary>
        /// Passed to the generator as the sphere radius and also used to size the inner sphere.
        /// </summary>
        [field: SerializeField] public float Radius { get; } = 5f;
        /// <summary>
        /// Edge length of the axis-aligned cubes that tiles are sorted into by centre position; a
        /// larger value gives fewer, bigger chunk meshes.
        /// </summary>
        [SerializeField] private float chunkSize = 3f;

        [Header("Terrain Noise")]
        [InlineInspector, SerializeField] private NoiseProfile noiseProfile;
        
        [Header("Biomes")]
        [SerializeField] private BiomeEntry[] biomes = Array.Empty<BiomeEntry>();
        /// <summary>
        /// World units per integer height step; every tile height ends up a whole multiple of this.
        /// </summary>
        [SerializeField] private float stepHeight = 0.5f;
        [SerializeField] private Material innerSphereMat;
        
        public System.Random Rng {get; private set;}
        public IReadOnlyDictionary<int, HexTile> TilesLookup => tilesLookup;
        public IEnumerable<HexTile> Tiles => tilesLookup.Values;

        /// <summary>
        /// Keyed by the floored cube coordinate from GetChunkCoordinate; a chunk exists only if at
        /// least one tile centre falls in its cube.
        /// </summary>
        private readonly Dictionary<Vector3Int, HexSphereChunk> chunks = new();
        /// <summary>
        /// Each chunk's collider, reassigned after every rebuild because RebuildMesh replaces the
        /// mesh object.
        /// </summary>
        private readonly Dictionary<HexSphereChunk, MeshCollider> chunkColliders = new();
        private Transform chunksParent;
        
        private HexSphereGenerator generator;
        private Dictionary<int, HexTile> tilesLookup;
        private NetworkPlanet planet;
        
        /// <summary>
        /// Reused by GetClosestChunks so queries don't allocate; the two lists stay index-aligned,
        /// distance i belonging to chunk i.
        /// </summary>
        private readonly List<HexSphereChunk> chunkCandidates = new();
        private readonly List<float> candidateDistances = new();
        
        /// <summary>
        /// Distinct biomes in use; a biome's position in this list is its material slot and submesh
        /// index in every chunk.
        /// </summary>
        private List<BiomeDefinition> usedBiomesCache;
        private Dictionary<BiomeDefinition, int> biomeToIndex;

        /// <summary>
        /// Filled at the end of PrepareTilesForGeneration; until then GetRandomTileOfBiome returns
        /// null.
        /// </summary>
        private Dictionary<BiomeDefinition, List<HexTile>> tilesByBiome;
        
        /// <summary>
        /// Stores the planet that NetworkInitializeComponent hands to each HexTile, so this must
        /// run first.
        /// </summary>
        public void InitializeComponent(NetworkPlanet planet) { 
            this.planet = planet;
        }

        /// <summary>
        /// Returns null for an unknown ID; tilesLookup must already exist, so
        /// NetworkInitializeComponent has to have run.
        /// </summary>
        public HexTile GetTile(int id) {
            tilesLookup.TryGetValue(id, out var tile);
            return tile;
        }
        
        /// <summary>
        /// Uniform pick using the caller's random source; null when no tile has the biome.
        /// </summary>
        public HexTile GetRandomTileOfBiome(BiomeDefinition biome, System.Random rng) {
            if (tilesByBiome == null || !tilesByBiome.TryGetValue(biome, out var list) || list.Count == 0)
                return null;
        
            int index = rng.Next(list.Count);
            return list[index];
        }

        public bool TryGetTile(int id, out HexTile tile) {
            return tilesLookup.TryGetValue(id, out tile);
        }
        
        /// <summary>
        /// One HexTile per generated tile, keyed by ID; a repeated ID would replace the earlier
        /// tile.
        /// </summary>
        public void NetworkInitializeComponent() {
            tilesLookup = new();
            
            generator = new HexSphereGenerator();
            var tileDatas = generator.Generate(subdivisions, Radius);
            
            foreach (var tileData in tileDatas) {
                var hexTile = new HexTile(tileData, planet);
                tilesLookup[tileData.ID] = hexTile;
            }
        }
        
        /// <summary>
        /// The steps draw from rng in sequence, so reordering them changes which random values each
        /// step receives and thus the planet made from a given seed. Neighbours must be set before
        /// InitializeChunks, because chunk meshes look up neighbours to decide where walls go.
        /// </summary>
        public void GenerateComponent(System.Random rng, bool isServer) {
            Rng = rng;
            
            // ---------- Create noise offsets ----------
            Vector3 randomOffset = new(rng.Next(-10000, 10000), rng.Next(-10000, 10000), rng.Next(-10000, 10000));
            Vector3 temperatureOffset = new(rng.Next(-10000, 10000), rng.Next(-10000, 10000), rng.Next(-10000, 10000));
            Vector3 moistureOffset = new(rng.Next(-10000, 10000), rng.Next(-10000, 10000), rng.Next(-10000, 10000));
            
            chunksParent = new GameObject("Chunks").transform;
            chunksParent.SetParent(transform, false);
            
            // ---------- Prepare data ----------
            PrepareTilesForGeneration((randomOffset, temperatureOffset, moistureOffset));
        
            // ---------- Generate neighbours ----------
            foreach (var tile in tilesLookup.Values) {
                // Stores neighbours sorted by angle around the tile normal rather than in
                // NeighbourIds order.
                var neighbours = GetOrderedNeighbors(tile);
                tile.SetNeighbors(neighbours);
            }

            // ---------- Visuals ----------
            InitializeChunks();
            
            GenerateInnerSphere();
        }
        
        /// <summary>
        /// Must follow GenerateComponent, since populators read each tile's assigned biome and use
        /// Rng.
        /// </summary>
        public void PostGenerateComponent() {
            StartCoroutine(PopulateCoroutine());
        }
        
        /// <summary>
        /// Every chunk gets the same materials array, so a biome's submesh index matches across all
        /// chunks.
        /// </summary>
        private void InitializeChunks() {
            chunks.Clear();
            
            usedBiomesCache = tilesLookup.Values.Select(t => t.Data.Biome).Distinct().ToList();
            Material[] materials = new Material[usedBiomesCache.Count];
            biomeToIndex = new();
            
            for (int i = 0; i < usedBiomesCache.Count; i++) {
                materials[i] = usedBiomesCache[i].SurfaceMaterial;
                biomeToIndex[usedBiomesCache[i]] = i;
            }
            
            // Assign tiles to chunks
            foreach (var tile in tilesLookup.Values) {
                // With chunkSize 3, a centre at (4.5, -0.2, 2.9) maps to (1, -1, 0).
                Vector3Int chunkCoord = GetChunkCoordinate(tile.Data.CenterPosition);
                
                if (!chunks.TryGetValue(chunkCoord, out HexSphereChunk chunk)) {
                    chunk = CreateChunk(chunkCoord, materials);
                    chunks.Add(chunkCoord, chunk);
                }
                
                chunk.AddTile(tile);
            }
            
            // Initial build
            foreach (var chunk in chunks.Values) {
                // Colliders are added only after the first build, so each starts with a mesh.
                chunk.RebuildMesh();
                
                MeshCollider chunkCollider = chunk.gameObject.AddComponent<MeshCollider>();
                chunkCollider.sharedMesh = chunk.Mesh;
                chunkColliders[chunk] = chunkCollider;
            }
        }
        
        private HexSphereChunk CreateChunk(Vector3Int coord, Material[] mats) {
            GameObject go = new GameObject($"Chunk_{coord}");
            go.transform.SetParent(chunksParent, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.layer = gameObject.layer;

            HexSphereChunk chunk = go.AddComponent<HexSphereChunk>();
            chunk.Initialize(this, mats);
            return chunk;
        }

        /// <summary>
        /// FloorToInt rounds toward negative infinity, so -0.2 / 3 lands in cell -1, not 0, and
        /// cells never merge across the origin.
        /// </summary>
        private Vector3Int GetChunkCoordinate(Vector3 pos) {
            return new Vector3Int(
                Mathf.FloorToInt(pos.x / chunkSize),
                Mathf.FloorToInt(pos.y / chunkSize),
                Mathf.FloorToInt(pos.z / chunkSize)
            );
        }
        
        public List<BiomeDefinition> GetUsedBiomes() => usedBiomesCache;
        /// <summary>
        /// A biome not seen at chunk setup falls back to submesh 0.
        /// </summary>
        public int GetBiomeIndex(BiomeDefinition biome) {
            if (!biomeToIndex.TryGetValue(biome, out int index)) {
                return 0;
            }
            return index;
        }

        /// <summary>
        /// A tile's height also decides the walls drawn by its neighbours, so their chunks are
        /// marked too; the rebuild itself waits for LateUpdate.
        /// </summary>
        public void RefreshTileVisuals(HexTile tile) {
            Vector3Int mainChunk = GetChunkCoordinate(tile.Data.CenterPosition);
            
            if (chunks.TryGetValue(mainChunk, out var c)) c.IsDirty = true;
            
            foreach (var neighbor in tile.Neighbors) {
                Vector3Int neighborChunk = GetChunkCoordinate(neighbor.Data.CenterPosition);
                if (neighborChunk != mainChunk && chunks.TryGetValue(neighborChunk, out var nc)) {
                    nc.IsDirty = true;
                }
            }
        }
        
        /// <summary>
        /// Rebuilds each dirty chunk at most once per frame however many tiles changed; the
        /// collider must receive the new mesh because the old one is destroyed.
        /// </summary>
        private void LateUpdate() {
            foreach (var chunk in chunks.Values) {
                if (chunk.IsDirty) {
                    chunk.RebuildMesh();
                    chunkColliders[chunk].sharedMesh = chunk.Mesh;
                }
            }
        }
        
        /// <summary>
        /// Samples three noise fields at each tile's unit direction, lets BiomeAssigner pick biomes
        /// from temperature and moisture, then turns the height sample into a stepped height
        /// clamped to the chosen biome's range.
        /// </summary>
        private void PrepareTilesForGeneration((Vector3 offset, Vector3 temperatureOffset, Vector3 moistureOffset) noiseOffsets) {
            // ---------- Assign height ----------
            NoiseSettings heightNoise = noiseProfile.HeightNoise;
            heightNoise.offset = noiseOffsets.offset;
            NoiseSettings temperatureNoise = noiseProfile.TemperatureNoise;
            temperatureNoise.offset = noiseOffsets.temperatureOffset;
            NoiseSettings moistureNoise = noiseProfile.MoistureNoise;
            moistureNoise.offset = noiseOffsets.moistureOffset;
            
            // biomes must not be empty, since Max throws on an empty sequence; the floor of 1
            // keeps the scale factor below from going negative.
            int maxBiomeHeight = Mathf.Max(1, biomes.Max(b => b.Biome.BiomeHeightRange.y));
            
            Dictionary<TileData, float> heights = new(tilesLookup.Count);
            Dictionary<TileData, float> temperatures = new(tilesLookup.Count);
            Dictionary<TileData, float> moistures = new(tilesLookup.Count);

            foreach (var tile in tilesLookup.Values) {
                var td = tile.Data;

                Vector3 dir  = td.CenterPosition.normalized;
                // InverseLerp maps noise from [-strength, strength] onto 0..1 and clamps values
                // outside, so all three maps lie in 0..1.
                heights[td]  = Mathf.InverseLerp(-heightNoise.strength,  heightNoise.strength,  Noise.Evaluate(dir, heightNoise));
                temperatures[td] = Mathf.InverseLerp(-temperatureNoise.strength, temperatureNoise.strength, Noise.Evaluate(dir, temperatureNoise));
                moistures[td] = Mathf.InverseLerp(-moistureNoise.strength, moistureNoise.strength, Noise.Evaluate(dir, moistureNoise));
            }

            // ---------- Assign biomes ----------
            BiomeAssigner.AssignBiomesWithPercentages(tilesLookup.Values.Select(t => t.Data).ToList(), biomes, temperatures, moistures, Rng);
            foreach (var tile in tilesLookup.Values) {
                var biome = tile.Data.Biome;
                int minH = biome.BiomeHeightRange.x, maxH = biome.BiomeHeightRange.y;
            
                // With maxBiomeHeight 5 and a height sample of 0.6: 0.6 * 4 = 2.4; a biome range
                // of (3, 5) clamps it to 3, giving Height 3 * 0.5 = 1.5 with stepHeight 0.5.
                float normalized = heights[tile.Data] * (maxBiomeHeight - 1);
            
                float finalHeight = Mathf.Clamp(normalized, minH, maxH);
            
                tile.Data.Height = Mathf.RoundToInt(finalHeight) * stepHeight;
                tile.RecalculateTransform();
            }
            
            // Grouped after biomes and heights are final, for GetRandomTileOfBiome.
            tilesByBiome = new();
            
            foreach (var tile in tilesLookup.Values) {
                if (!tilesByBiome.TryGetValue(tile.Data.Biome, out var list)) {
                    list = new();
                    tilesByBiome[tile.Data.Biome] = list;
                }
                list.Add(tile);
            }
        }
        
        /// <summary>
        /// Populates 50 tiles per frame to spread the cost; tiles without a biome or populator
        /// still count toward the batch.
        /// </summary>
        private System.Collections.IEnumerator PopulateCoroutine() {
            var tiles = tilesLookup.Values;
            int batchSize = 50;
            int count = 0;
            
            foreach (var tile in tiles) {
                var biome = tile.Data.Biome;
                if (biome != null && biome.Populator != null)
                    biome.Populator.Populate(tile, planet, Rng);
                
                if (++count >= batchSize) {
                    count = 0;
                    yield return null;
                }
            }
        }
        
        private void GenerateInnerSphere() {
            GameObject innerSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            innerSphere.name = "InnerSphere";
            innerSphere.transform.SetParent(transform, false);
            // The sphere primitive is one unit across; this sits just inside the base radius.
            innerSphere.transform.localScale = Vector3.one * (Radius * 2f * 0.99f);
            innerSphere.GetComponent<MeshRenderer>().sharedMaterial = innerSphereMat;
        }
        
        /// <summary>
        /// Sorts neighbours by their angle around the tile's outward normal, measured in the
        /// tangent plane from the first neighbour, so neighbours come out in order around the tile.
        /// </summary>
        public HexTile[] GetOrderedNeighbors(HexTile tile) {
            Vector3 center = tile.Data.CenterPosition;
            Vector3 normal = center.normalized;

            var rawNeighbors = GetNeighbors(tile);

            var validNeighbor = rawNeighbors.FirstOrDefault(n => n != null);
            if (validNeighbor == null) return Array.Empty<HexTile>();

            // Offsets are projected onto the tangent plane so the curvature doesn't skew the
            // angles.
            Vector3 refDir = Vector3.ProjectOnPlane(validNeighbor.Data.CenterPosition - center, normal).normalized;

            return rawNeighbors.OrderBy(neighbor => {
                Vector3 dir = Vector3.ProjectOnPlane(neighbor.Data.CenterPosition - center, normal).normalized;
                float angle = Vector3.SignedAngle(refDir, dir, normal);
                // SignedAngle gives -180..180; shifting by 360 and taking the modulo maps -90 to
                // 270, so the reference neighbour sorts first at 0.
                return (angle + 360f) % 360f;
            }).ToArray();
        }
        
        /// <summary>
        /// Breadth-first search over NeighbourIds returning each reached tile with its step count,
        /// 1 to maxDepth; the start tile is never in the result.
        /// </summary>
        public Dictionary<HexTile, int> GetNeighborsWithinDepth(HexTile tile, int maxDepth) {
            var result = new Dictionary<HexTile, int>();
            if (tile == null || maxDepth <= 0) return result;

            HashSet<int> visited = new();
            Queue<(HexTile tile, int depth)> queue = new();

            visited.Add(tile.Data.ID);
            queue.Enqueue((tile, 0));

            while (queue.Count > 0) {
                var (current, depth) = queue.Dequeue();
                // Tiles at maxDepth stay in the result but are not expanded.
                if (depth >= maxDepth) continue;

                foreach (var neighborId in current.Data.NeighbourIds) {
                    // Marked visited even when no tile has that ID, so a missing ID is tried only
                    // once.
                    if (!visited.Add(neighborId)) continue;

                    // --- missing neighbor case ---
                    if (!tilesLookup.TryGetValue(neighborId, out var neighbor)) {
                        continue;
                    }

                    int newDepth = depth + 1;
                    result[neighbor] = newDepth;
                    queue.Enqueue((neighbor, newDepth));
                }
            }

            return result;
        }
        
        /// <summary>
        /// Depth 1 keeps NeighbourIds order and skips unknown IDs; deeper queries return the
        /// breadth-first set, excluding tile itself, with depths dropped.
        /// </summary>
        public HexTile[] GetNeighbors(HexTile tile, int depth = 1) {
            if (tile == null || depth <= 0) return Array.Empty<HexTile>();
            
            if (depth == 1) {
                // Optimize for depth 1: just return immediate neighbors
                List<HexTile> neighbors = new List<HexTile>();
                foreach (int neighborId in tile.Data.NeighbourIds) {
                    if (tilesLookup.TryGetValue(neighborId, out var neighborTile)) {
                        neighbors.Add(neighborTile);
                    }
                }
                return neighbors.ToArray();
            }
            
            return GetNeighborsWithinDepth(tile, depth).Keys.ToArray();
        }

        /// <summary>
        /// Keeps the depth chunks with the smallest squared distance seen so far, replacing the
        /// current farthest whenever a closer chunk turns up.
        /// </summary>
        private List<HexSphereChunk> GetClosestChunks(Vector3 worldPosition, int depth) {
            chunkCandidates.Clear();
            candidateDistances.Clear();

            foreach (var chunk in chunks.Values) {
                float distSq = (TransformUtils.GetObjectCenter(chunk.transform, false) - worldPosition).sqrMagnitude;

                if (chunkCandidates.Count < depth) {
                    chunkCandidates.Add(chunk);
                    candidateDistances.Add(distSq);
                }
                else {
                    // Linear scan for the farthest kept candidate; depth is small, so this stays
                    // cheap.
                    int worstIndex = 0;
                    float worstDist = candidateDistances[0];

                    for (int i = 1; i < candidateDistances.Count; i++) {
                        if (candidateDistances[i] > worstDist) {
                            worstDist = candidateDistances[i];
                            worstIndex = i;
                        }
                    }

                    if (distSq < worstDist) {
                        chunkCandidates[worstIndex] = chunk;
                        candidateDistances[worstIndex] = distSq;
                    }
                    
                }
            }

            // This is the shared field, so its contents change on the next call, and it is in no
            // distance order.
            return chunkCandidates;
        }

        public HexTile GetClosestTile(Vector3 worldPosition) {
            if (tilesLookup == null || tilesLookup.Count == 0) {
                return null;
            }

            // Searches only tiles in the three nearest chunks instead of every tile.
            var closestChunks = GetClosestChunks(worldPosition, 3);

            // Gather tiles only from those chunks
            List<HexTile> candidateTiles = new();
            foreach (var chunk in closestChunks)
                candidateTiles.AddRange(chunk.Tiles);

            if (candidateTiles.Count == 0) {
                return null;
            }

            // Compares directions in the sphere's local space, where tile centres are stored, so
            // the point's distance from the surface doesn't matter.
            Vector3 localPos = transform.InverseTransformPoint(worldPosition);
            Vector3 localDir = localPos.normalized;

            HexTile closestTile = null;
            // -2 is below any dot product of two unit vectors (minimum -1), so the first candidate
            // always replaces it; the largest dot is the smallest angle.
            float closestDot = -2f;

            foreach (var tile in candidateTiles) {
                Vector3 tileDir = tile.Data.CenterPosition.normalized;
                float dot = Vector3.Dot(localDir, tileDir);
                if (dot > closestDot) {
                    closestDot = dot;
                    closestTile = tile;
                }
            }

            return closestTile;
        }
    }
}
