// Stand-in for Unity's UnityEngine.ParticleSystem, Animator and WindZone: components that keep their settings (wind);
// nothing is simulated, played or drawn.

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
    }

    public class WindZone : Component
    {
        public float windMain { get; set; } = 1f;
        public float windTurbulence { get; set; } = 1f;
        public float windPulseMagnitude { get; set; } = 0.5f;
        public float windPulseFrequency { get; set; } = 0.01f;
    }
}
