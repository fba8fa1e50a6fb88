namespace ZenleVia.PlanetFactory {
    /// <summary>
    /// A part of the planet that NetworkPlanet builds in stages. Each stage runs for every
    /// component before the next stage starts.
    /// </summary>
    public interface IPlanetComponent {
        void InitializeComponent(NetworkPlanet planet);
        void NetworkInitializeComponent();
        void GenerateComponent(System.Random rng, bool isServer);
        void PostGenerateComponent();
    }
}
