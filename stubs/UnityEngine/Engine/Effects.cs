// Stand-in for Unity's UnityEngine.ParticleSystem, Animator and WindZone: components that keep their state (playing,
// parameters, the state last played, wind settings); nothing is simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool _playing;

        // Play and Stop act on the children's systems too, as in Unity.
        public void Play() { Play(true); }
        public void Play(bool withChildren) { ForEach(withChildren, p => p._playing = true); }

        void ForEach(bool withChildren, System.Action<ParticleSystem> a)
        {
            if (!withChildren || gameObject == null) { a(this); return; }
            foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) a(p);
        }
    }

    // Keeps its parameters and the state last played in each layer; there is no controller to run, so a played
    // state reads as finished (normalizedTime 1).
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _params = new Dictionary<int, object>();
        readonly Dictionary<int, int> _layerStates = new Dictionary<int, int>();

        public static int StringToHash(string name) => name == null ? 0 : name.GetHashCode();

        public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _layerStates[layer < 0 ? 0 : layer] = stateNameHash;
        }
    }

    public class WindZone : Component
    {
        public float windMain { get; set; } = 1f;
        public float windTurbulence { get; set; } = 1f;
        public float windPulseMagnitude { get; set; } = 0.5f;
        public float windPulseFrequency { get; set; } = 0.01f;
    }
}
