// Stand-in for Unity's AudioMixer and AudioMixerSnapshot: nothing is mixed here; a mixer keeps which snapshot
// is current (the one given the greatest weight by the last transition). The transition is taken at once.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        /// <summary>Host-side: a mixer asset of this name (Unity's are made in the editor).</summary>
        public AudioMixer(string name) { this.name = name; }

        /// <summary>Host-side read: the snapshot of greatest weight in the last transition; null before any.</summary>
        public AudioMixerSnapshot CurrentSnapshot { get; private set; }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || weights == null || snapshots.Length != weights.Length)
                throw new System.ArgumentException("The snapshots and weights arrays must have the same length");
            int best = -1;
            for (int i = 0; i < snapshots.Length; i++)
                if (best < 0 || weights[i] > weights[best]) best = i;
            if (best < 0) return;
            CurrentSnapshot = snapshots[best];
        }
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>Host-side: a snapshot of this name (Unity's are made in the editor, inside a mixer).</summary>
        public AudioMixerSnapshot(string name) { this.name = name; }
    }
}
