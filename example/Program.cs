/*
 * Builds one planet from a seed and a subdivision count given on the command line, spawns it and
 * prints what came out. CreatePlanet puts the GameObject together and fills its serialized fields
 * through EngineHost.SetField. StartHost starts a host NetworkManager, spawns the planet and then
 * runs frames. The manager must come first, because NetworkBehaviour.IsServer reads
 * NetworkManager.Singleton during spawn.
 */
using System;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using ZenleVia.PlanetFactory;
using ZenleVia.PlanetFactory.HexSphere;

/// <summary>
/// Plays the engine's part: it makes the assets and the planet GameObject that a scene would hold,
/// spawns the planet as host and runs frames until population ends.
/// </summary>
public static class Program {
    public static int Main(string[] args) {
        // Both numbers must parse as integers, and any arguments after the second are ignored.
        if (args.Length < 2 || !int.TryParse(args[0], out int seed) || !int.TryParse(args[1], out int subdivisions)) {
            Console.WriteLine("usage: dotnet run --project example -- SEED SUBDIVISIONS");
            return 1;
        }

        GameObject planet = StartHost(seed, subdivisions, 0.2f);
        HexSphere sphere = planet.GetComponent<HexSphere>();
        Console.WriteLine($"tiles: {sphere.TilesLookup.Count}");
        foreach (var biome in sphere.Tiles.GroupBy(t => t.Data.Biome.name))
            Console.WriteLine($"biome {biome.Key}: {biome.Count()} tiles");
        Console.WriteLine($"chunks: {Child(planet.transform, "Chunks").Cast<Transform>().Count()}");
        // Instantiate names each copy after its original plus "(Clone)", so this counts the placed
        // props among the planet's direct children.
        Console.WriteLine($"objects placed: {planet.transform.Cast<Transform>().Count(t => t.name.EndsWith("(Clone)"))}");

        var closest = sphere.GetClosestTile(new Vector3(0, sphere.Radius * 2f, 0));
        var neighbours = string.Join(" ", sphere.GetOrderedNeighbors(closest).Select(n => n.Data.ID));
        Console.WriteLine($"closest tile to (0, {sphere.Radius * 2f}, 0): {closest.Data.ID}, height {closest.Data.Height}, neighbours {neighbours}");
        return 0;
    }

    /// <summary>
    /// Starts a NetworkManager as host, then spawns a new planet and runs frames until population
    /// ends.
    /// </summary>
    public static GameObject StartHost(int seed, int subdivisions, float populationChance) {
        new GameObject("NetworkManager").AddComponent<NetworkManager>().StartHost();
        GameObject planet = CreatePlanet(seed, subdivisions, populationChance);
        planet.GetComponent<NetworkObject>().Spawn();
        // Each call runs one frame, and the loop ends after the first frame that leaves no
        // coroutine running.
        while (EngineHost.RunFrame()) { }
        return planet;
    }

    /// <summary>
    /// The planet GameObject with its assets, not yet spawned.
    /// </summary>
    public static GameObject CreatePlanet(int seed, int subdivisions, float populationChance) {
        // All three settings get this same value with a zero offset, so Noise.Evaluate gives
        // height, temperature and moisture the same value at any point.
        NoiseSettings noise = new() { strength = 1f };
        var noiseProfile = ScriptableObject.CreateInstance<NoiseProfile>();
        // These properties are get-only, so SetField falls back to their backing fields by name.
        EngineHost.SetField(noiseProfile, "HeightNoise", noise);
        EngineHost.SetField(noiseProfile, "TemperatureNoise", noise);
        EngineHost.SetField(noiseProfile, "MoistureNoise", noise);

        // Percentages are weights against their sum. BiomeAssigner rounds the running shares, so
        // 162 tiles would split into 49 Desert, 81 Forest and 32 Snow (48.6, 129.6 and 162
        // rounded, then differenced).
        BiomeEntry[] biomes = {
            new() { Biome = Biome("Desert", new Vector2Int(0, 2), 0.9f, 0.1f, populationChance), Percentage = 30 },
            new() { Biome = Biome("Forest", new Vector2Int(1, 4), 0.5f, 0.7f, populationChance), Percentage = 50 },
            new() { Biome = Biome("Snow", new Vector2Int(3, 6), 0.1f, 0.4f, populationChance), Percentage = 20 }
        };

        GameObject planet = new("Planet");
        planet.AddComponent<NetworkObject>();
        // NetworkPlanet gives each component a new System.Random(seed), so every component's draws
        // start from the same sequence.
        EngineHost.SetField(planet.AddComponent<NetworkPlanet>(), "seed", seed);
        HexSphere sphere = planet.AddComponent<HexSphere>();
        EngineHost.SetField(sphere, "subdivisions", subdivisions);
        EngineHost.SetField(sphere, "noiseProfile", noiseProfile);
        EngineHost.SetField(sphere, "biomes", biomes);
        EngineHost.SetField(sphere, "innerSphereMat", new Material { name = "Core" });
        return planet;
    }

    /// <summary>
    /// Searches direct children only and returns the first match; First throws
    /// InvalidOperationException when nothing matches.
    /// </summary>
    public static Transform Child(Transform parent, string name) {
        return parent.Cast<Transform>().First(t => t.name == name);
    }

    /// <summary>
    /// Each biome gets one prop prefab named after it, and its populator places that prop with
    /// probability populationChance on each Populate call.
    /// </summary>
    private static BiomeDefinition Biome(string name, Vector2Int heightRange, float temperature, float moisture, float populationChance) {
        var populator = ScriptableObject.CreateInstance<BiomePopulator>();
        EngineHost.SetField(populator, "prefabs", new[] { new GameObject(name + "Prop") });
        EngineHost.SetField(populator, "chance", populationChance);

        var biome = ScriptableObject.CreateInstance<BiomeDefinition>();
        biome.name = name;
        EngineHost.SetField(biome, "BiomeHeightRange", heightRange);
        EngineHost.SetField(biome, "Temperature", temperature);
        EngineHost.SetField(biome, "Moisture", moisture);
        EngineHost.SetField(biome, "SurfaceMaterial", new Material { name = name });
        return EngineHost.SetField(biome, "Populator", populator);
    }
}
