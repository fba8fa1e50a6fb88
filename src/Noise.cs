using UnityEngine;

namespace ZenleVia.PlanetFactory.HexSphere {
    /// <summary>
    /// 3D gradient (Perlin) noise. Lattice gradients come from a hash of the lattice point, so
    /// there is no table and the same input always gives the same value.
    /// </summary>
    public static class Noise {
        /// <summary>
        /// Noise at point + offset, within [-strength, strength].
        /// </summary>
        public static float Evaluate(Vector3 point, NoiseSettings settings) {
            Vector3 p = point + settings.offset;
            int x0 = Mathf.FloorToInt(p.x), y0 = Mathf.FloorToInt(p.y), z0 = Mathf.FloorToInt(p.z);
            float fx = p.x - x0, fy = p.y - y0, fz = p.z - z0;
            float u = Fade(fx), v = Fade(fy), w = Fade(fz);

            float sum = 0f;
            for (int i = 0; i < 8; i++) {
                int dx = i & 1, dy = (i >> 1) & 1, dz = i >> 2;
                float weight = (dx == 1 ? u : 1 - u) * (dy == 1 ? v : 1 - v) * (dz == 1 ? w : 1 - w);
                sum += weight * Gradient(Hash(x0 + dx, y0 + dy, z0 + dz), fx - dx, fy - dy, fz - dz);
            }
            return Mathf.Clamp(sum, -1f, 1f) * settings.strength;
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);

        private static int Hash(int x, int y, int z) {
            unchecked {
                int h = x * 73856093 ^ y * 19349663 ^ z * 83492791;
                h ^= h >> 13;
                h *= 0x5bd1e995;
                return h ^ (h >> 15);
            }
        }

        /// <summary>
        /// Dot product with one of the twelve edge directions of a cube, picked by the hash.
        /// </summary>
        private static float Gradient(int hash, float x, float y, float z) {
            int h = hash & 15;
            float a = h < 8 ? x : y;
            float b = h < 4 ? y : h == 12 || h == 14 ? x : z;
            return ((h & 1) == 0 ? a : -a) + ((h & 2) == 0 ? b : -b);
        }
    }
}
