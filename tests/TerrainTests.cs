/*
 * Tests Noise.Evaluate and BiomeAssigner on their own, then heights, biome lookup and population
 * on planets from Program.StartHost. The Biome helper sets fields through EngineHost.SetField, so
 * the assigner test gets two biomes that differ only in Temperature.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using ZenleVia.PlanetFactory.HexSphere;

public class TerrainTests {
    [Test]
    public void NoiseStaysWithinStrengthAndFollowsTheOffset() {
        var rng = new System.Random(3);
        NoiseSettings settings = new() { strength = 0.5f };
        for (int i = 0; i < 10000; i++) {
            Vector3 point = new((float)rng.NextDouble() * 20, (float)rng.NextDouble() * 20, (float)rng.NextDouble() * 20);
            // 10000 seeded points in a cube of side 20 must all stay within the strength of 0.5,
            // either way.
            Assert.That(System.Math.Abs(Noise.Evaluate(point, settings)), Is.LessThanOrEqualTo(0.5f));
        }

        Vector3 p = new(0.3f, 0.6f, 0.2f);
        NoiseSettings moved = new() { strength = 0.5f, offset = new Vector3(17, 3, 5) };
        // The same point with only the offset changed must give a different value.
        Assert.That(Noise.Evaluate(p, moved), Is.Not.EqualTo(Noise.Evaluate(p, settings)));
    }

    [Test]
    public void AssignerGivesExactCountsAndSendsHotTilesToTheHotBiome() {
        var hot = Biome(1f);
        var cold = Biome(0f);
        var tiles = Enumerable.Range(0, 10).Select(i => new TileData { ID = i }).ToList();
        var temperatures = tiles.ToDictionary(t => t, t => t.ID / 10f);
        var moistures = tiles.ToDictionary(t => t, t => 0.5f);
        // Temperatures run from 0.0 to 0.9 by ID, and moisture is the same everywhere. 36% and 64%
        // of 10 tiles are 3.6 and 6.4, and the asserts expect 4 and 6, which together cover all
        // 10.
        BiomeEntry[] entries = { new() { Biome = hot, Percentage = 36 }, new() { Biome = cold, Percentage = 64 } };

        BiomeAssigner.AssignBiomesWithPercentages(tiles, entries, temperatures, moistures, new System.Random(1));

        // The four hot tiles must be those with the highest temperatures, 0.6 to 0.9.
        Assert.That(tiles.Where(t => t.Biome == hot).Select(t => t.ID), Is.EquivalentTo(new[] { 6, 7, 8, 9 }));
        Assert.That(tiles.Count(t => t.Biome == cold), Is.EqualTo(6));
    }

    [Test]
    public void HeightsAreWholeStepsInsideTheBiomeRange() {
        var sphere = Program.StartHost(7, 2, 0f).GetComponent<HexSphere>();

        foreach (var tile in sphere.Tiles) {
            float steps = tile.Data.Height / 0.5f;
            Assert.That(steps, Is.EqualTo(Mathf.RoundToInt(steps)));
            // A height of 1.5 is 3 steps, so the biome range is checked in steps of 0.5 rather
            // than in height units.
            Assert.That(steps, Is.InRange(tile.Data.Biome.BiomeHeightRange.x, tile.Data.Biome.BiomeHeightRange.y));
        }
        Assert.That(sphere.Tiles.Select(t => t.Data.Height).Distinct().Count(), Is.GreaterThan(1));
    }

    [Test]
    public void RandomTileOfBiomeIsOfThatBiome() {
        var sphere = Program.StartHost(7, 2, 0f).GetComponent<HexSphere>();
        var biome = sphere.GetTile(0).Data.Biome;

        Assert.That(sphere.GetRandomTileOfBiome(biome, new System.Random(2)).Data.Biome, Is.SameAs(biome));
        // A fresh biome that no tile has gives null.
        Assert.That(sphere.GetRandomTileOfBiome(Biome(0.5f), new System.Random(2)), Is.Null);
    }

    [Test]
    public void PopulatorWithChanceZeroPlacesNothing() {
        var planet = Program.StartHost(7, 2, 0f);

        Assert.That(planet.transform.Cast<Transform>().Count(t => t.name.EndsWith("(Clone)")), Is.Zero);
    }

    private static BiomeDefinition Biome(float temperature) {
        var biome = ScriptableObject.CreateInstance<BiomeDefinition>();
        EngineHost.SetField(biome, "Temperature", temperature);
        return EngineHost.SetField(biome, "Moisture", 0.5f);
    }
}
