/*
 * Noise settings for height, temperature and moisture, held in get-only properties that only
 * serialization fills, through their backing fields.
 */
using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    public class NoiseProfile : ScriptableObject {
        [field: SerializeField] public NoiseSettings HeightNoise { get; }
        [field: SerializeField] public NoiseSettings TemperatureNoise { get; }
        [field: SerializeField] public NoiseSettings MoistureNoise { get; }
    }
}
