// Stand-in for Unity's ParticleSystem: no particles here; it keeps whether it plays. Play starts it and its
// child particle systems, as Unity's Play() (withChildren true) does; a system on an inactive object
// does not play.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;

        /// <summary>Host-side read (Unity has it; src/ doesn't call it): played and its object still active.</summary>
        public bool isPlaying { get { return m_Playing && gameObject.activeInHierarchy; } }

        public void Play()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>())
                system.m_Playing = true;
        }
    }
}
