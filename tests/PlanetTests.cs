/*
 * Builds planets through Program.StartHost and Program.CreatePlanet and checks the resulting
 * scene: biomes, chunk meshes and colliders, the core sphere, placed clones, host and client
 * terrain, closest-tile lookup after moving, and mesh rebuilds after a tile changes. The edit
 * tests read the mesh only after one EngineHost.RunFrame.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Unity.Netcode;
using UnityEngine;
using ZenleVia.PlanetFactory.HexSphere;
using ZenleVia.PlanetFactory.HexSphere.Tiles;

public class PlanetTests {
    [Test]
    public void StartBuildsTheWholePlanet() {
        var planet = Program.StartHost(7, 2, 1f);
        var sphere = planet.GetComponent<HexSphere>();

        // Distinct comes before EquivalentTo, so each of the three names must appear on some tile
        // and no other name may.
        Assert.That(sphere.Tiles.Select(t => t.Data.Biome.name).Distinct(), Is.EquivalentTo(new[] { "Desert", "Forest", "Snow" }));

        foreach (var chunk in Chunks(planet)) {
            Assert.That(chunk.Mesh.vertexCount, Is.GreaterThan(0));
            Assert.That(chunk.GetComponent<MeshCollider>().sharedMesh, Is.SameAs(chunk.Mesh));
            // Only faces whose three vertices share one distance from the origin, within 1e-3, are
            // checked, which leaves out walls. Each of those faces must be wound so that the cross
            // product of its edges points outward.
            foreach (var t in Triangles(chunk.Mesh).Where(t => System.Math.Abs(t[0].magnitude - t[1].magnitude) < 1e-3f && System.Math.Abs(t[0].magnitude - t[2].magnitude) < 1e-3f))
                Assert.That(Vector3.Dot(Vector3.Cross(t[1] - t[0], t[2] - t[0]), t[0]), Is.GreaterThan(0f));
        }

        var innerSphere = Program.Child(planet.transform, "InnerSphere");
        Assert.That(innerSphere.GetComponent<MeshRenderer>().sharedMaterial.name, Is.EqualTo("Core"));

        // Enumerating a transform gives only its direct children. So only clones directly under
        // the planet whose names end in "(Clone)" are counted.
        var placed = planet.transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).Select(t => t.position).ToList();
        Assert.That(placed.Count, Is.EqualTo(sphere.TilesLookup.Count));
        Assert.That(sphere.Tiles.All(tile => placed.Any(p => Vector3.Distance(p, tile.Position) < 1e-4f)));
    }

    [Test]
    public void SameSeedBuildsTheSameTerrainOnHostAndClient() {
        var host = Program.StartHost(7, 2, 0f).GetComponent<HexSphere>();
        new GameObject("Client").AddComponent<NetworkManager>().StartClient();
        var client = Program.CreatePlanet(7, 2, 0f);
        client.GetComponent<NetworkObject>().Spawn();
        var other = Program.StartHost(8, 2, 0f).GetComponent<HexSphere>();

        Assert.That(Terrain(client.GetComponent<HexSphere>()), Is.EqualTo(Terrain(host)));
        Assert.That(Terrain(other), Is.Not.EqualTo(Terrain(host)));
    }

    [Test]
    public void ClosestTileIsTheOneUnderThePointAlsoAfterThePlanetMoves() {
        var planet = Program.StartHost(7, 2, 0f);
        var sphere = planet.GetComponent<HexSphere>();
        var tile = sphere.GetTile(40);

        // The query point is the tile centre scaled by 1.5 and mapped to world space, so it sits
        // above the tile rather than on it.
        Assert.That(sphere.GetClosestTile(planet.transform.TransformPoint(tile.Data.CenterPosition * 1.5f)), Is.SameAs(tile));
        planet.transform.position = new Vector3(20, -5, 3);
        planet.transform.rotation = Quaternion.FromToRotation(Vector3.up, new Vector3(1, 1, 0));
        // Passes only if GetClosestTile follows the planet's new position and rotation.
        Assert.That(sphere.GetClosestTile(planet.transform.TransformPoint(tile.Data.CenterPosition * 1.5f)), Is.SameAs(tile));
    }

    [Test]
    public void RaisedTileGetsAWallTowardEachLowerNeighbourOnTheNextFrame() {
        var planet = Program.StartHost(7, 2, 0f);
        var sphere = planet.GetComponent<HexSphere>();
        var tile = sphere.GetTile(40);
        var chunk = Chunks(planet).First(c => c.Tiles.Contains(tile));
        var firstMesh = chunk.Mesh;

        tile.Data.Height = 10f;
        sphere.RefreshTileVisuals(tile);
        EngineHost.RunFrame();

        float top = tile.Data.CenterPosition.magnitude + tile.Data.Height;
        var corners = tile.Data.CornerVertices.Select(c => c.normalized * top).ToList();
        for (int i = 0; i < corners.Count; i++) {
            // Pairs each corner with the next, and the modulo joins the last corner back to the
            // first. A hexagon gives edges 0-1 through 5-0, and each edge needs a triangle that
            // reaches 5 or more below the top.
            Vector3 a = corners[i], b = corners[(i + 1) % corners.Count];
            Assert.That(Triangles(chunk.Mesh).Any(t => t.Contains(a) && t.Contains(b) && t.Any(v => v.magnitude < top - 5f)));
        }
        Assert.That(chunk.GetComponent<MeshCollider>().sharedMesh, Is.SameAs(chunk.Mesh));
        // The first mesh must compare equal to null, as a destroyed Unity object does, and a new
        // mesh must have taken its place.
        Assert.That(firstMesh == null && chunk.Mesh != null);
    }

    [Test]
    public void DestroyedTileLeavesItsChunkMesh() {
        var planet = Program.StartHost(7, 2, 0f);
        var sphere = planet.GetComponent<HexSphere>();
        var tile = sphere.GetTile(40);
        var chunk = Chunks(planet).First(c => c.Tiles.Contains(tile));
        // This is the tile's top centre, which must be an exact mesh vertex before the tile is
        // destroyed.
        Vector3 top = tile.Data.CenterPosition.normalized * (tile.Data.CenterPosition.magnitude + tile.Data.Height);
        Assert.That(chunk.Mesh.vertices, Does.Contain(top));

        tile.IsDestroyed = true;
        sphere.RefreshTileVisuals(tile);
        EngineHost.RunFrame();

        Assert.That(chunk.Mesh.vertices, Does.Not.Contain(top));
    }

    private static IEnumerable<HexSphereChunk> Chunks(GameObject planet) {
        return Program.Child(planet.transform, "Chunks").Cast<Transform>().Select(t => t.GetComponent<HexSphereChunk>());
    }

    private static IEnumerable<Vector3[]> Triangles(Mesh mesh) {
        for (int s = 0; s < mesh.subMeshCount; s++) {
            int[] indices = mesh.GetTriangles(s);
            for (int i = 0; i < indices.Length; i += 3)
                yield return new[] { mesh.vertices[indices[i]], mesh.vertices[indices[i + 1]], mesh.vertices[indices[i + 2]] };
        }
    }

    private static List<string> Terrain(HexSphere sphere) {
        // Builds one string per tile in Tiles order, so comparing two lists checks each tile's ID,
        // height and biome name in turn.
        return sphere.Tiles.Select(t => $"{t.Data.ID} {t.Data.Height} {t.Data.Biome.name}").ToList();
    }
}
