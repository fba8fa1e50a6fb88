/*
 * Strength scales Noise.Evaluate's clamped result, and offset shifts the sampled point.
 */
using System;
using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    [Serializable]
    public struct NoiseSettings {
        public float strength;
        public Vector3 offset;
    }
}
