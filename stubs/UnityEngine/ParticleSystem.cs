// Stands in for UnityEngine.ParticleSystem: play state and the module settings src reads and writes; no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float startLifetime = 5f;
        bool emissionEnabled = true;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        // The modules are views onto their system, as in Unity: a copy held in a field still reaches it.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve startLifetime => new MinMaxCurve(system.startLifetime);
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }
    }
}
