using Unity.Netcode;
using UnityEngine;

namespace ZenleVia.PlanetFactory {
    /// <summary>
    /// Runs the stages of every IPlanetComponent on its GameObject when the planet spawns. Every
    /// peer seeds generation with the same seed, so a host and its clients build one planet.
    /// </summary>
    public class NetworkPlanet : NetworkBehaviour {
        [SerializeField] private int seed;

        public override void OnNetworkSpawn() {
            IPlanetComponent[] components = GetComponents<IPlanetComponent>();
            foreach (var component in components) component.InitializeComponent(this);
            foreach (var component in components) component.NetworkInitializeComponent();
            foreach (var component in components) component.GenerateComponent(new System.Random(seed), IsServer);
            foreach (var component in components) component.PostGenerateComponent();
        }
    }
}
