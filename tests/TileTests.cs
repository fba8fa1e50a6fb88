/*
 * Checks the tile graph at two levels: the raw tiles from HexSphereGenerator, and the neighbour,
 * lookup and position queries of a HexSphere built by Program.StartHost.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using ZenleVia.PlanetFactory.HexSphere;

public class TileTests {
    [TestCase(0)]
    [TestCase(2)]
    public void GeneratorMakesGoldbergSphere(int subdivisions) {
        var tiles = new HexSphereGenerator().Generate(subdivisions, 5f);

        // There are 10·4^n + 2 tiles: 12 for 0 subdivisions and 162 for 2. Exactly 12 of them are
        // pentagons.
        Assert.That(tiles.Count, Is.EqualTo(10 * (1 << (2 * subdivisions)) + 2));
        Assert.That(tiles.Count(t => t.CornerVertices.Count == 5), Is.EqualTo(12));
        foreach (var tile in tiles) {
            Assert.That(tile.NeighbourIds.Count, Is.EqualTo(tile.CornerVertices.Count));
            // Neighbour links must be mutual, and tiles[id] treats each ID as the tile's list
            // index.
            Assert.That(tile.NeighbourIds.All(id => tiles[id].NeighbourIds.Contains(tile.ID)));
            Assert.That(tile.CornerVertices.All(c => System.Math.Abs(c.magnitude - 5f) < 1e-4f));
        }
    }

    [Test]
    public void NeighbourQueriesFollowTheTileGraph() {
        var sphere = Program.StartHost(7, 3, 0f).GetComponent<HexSphere>();
        var pentagons = sphere.Tiles.Where(t => t.Data.NeighbourIds.Count == 5).Select(t => t.Data.CenterPosition).ToList();
        // Takes the tile whose nearest pentagon is farthest away, so that its two rings count as
        // on a plain hexagon grid: 6 plus 12 makes 18.
        var hexagon = sphere.Tiles.OrderByDescending(t => pentagons.Min(p => Vector3.Distance(p, t.Data.CenterPosition))).First();

        Assert.That(sphere.GetNeighborsWithinDepth(hexagon, 0), Is.Empty);
        var within = sphere.GetNeighborsWithinDepth(hexagon, 2);
        Assert.That(within.Count, Is.EqualTo(18));
        Assert.That(within.ContainsKey(hexagon), Is.False);
        Assert.That(sphere.GetNeighbors(hexagon).Select(n => n.Data.ID), Is.EquivalentTo(hexagon.Data.NeighbourIds));

        Vector3 normal = hexagon.Data.CenterPosition.normalized;
        var ordered = sphere.GetOrderedNeighbors(hexagon);
        float turn = 0f;
        for (int i = 0; i < ordered.Length; i++) {
            Vector3 from = Vector3.ProjectOnPlane(ordered[i].Data.CenterPosition, normal);
            Vector3 to = Vector3.ProjectOnPlane(ordered[(i + 1) % ordered.Length].Data.CenterPosition, normal);
            // Neighbour centres are projected onto the tile's tangent plane, and each step to the
            // next must turn the same way about the outward normal.
            float step = Vector3.SignedAngle(from, to, normal);
            Assert.That(step, Is.GreaterThan(0f));
            turn += step;
        }
        // The steps must add up to one full turn, about 60 degrees each for six neighbours.
        Assert.That(turn, Is.EqualTo(360f).Within(0.01f));

        Assert.That(sphere.GetTile(-1), Is.Null);
        Assert.That(sphere.TryGetTile(100000, out _), Is.False);
    }

    [Test]
    public void TilePositionMovesOutByHeightAndFollowsThePlanet() {
        var planet = Program.StartHost(7, 1, 0f);
        var tile = planet.GetComponent<HexSphere>().GetTile(0);

        tile.Data.Height = 2f;
        planet.transform.position = new Vector3(10, 0, 0);
        tile.RecalculateTransform();

        // With Height 2, the tile is expected 7 units out along its centre direction from the
        // moved planet, with its up axis pointing outward.
        Vector3 expected = new Vector3(10, 0, 0) + tile.Data.CenterPosition.normalized * 7f;
        Assert.That(Vector3.Distance(tile.Position, expected), Is.LessThan(1e-4f));
        Assert.That(Vector3.Distance(tile.Rotation * Vector3.up, tile.Data.CenterPosition.normalized), Is.LessThan(1e-4f));
    }
}
