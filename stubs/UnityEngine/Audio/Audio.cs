// Stand-in for Unity's AudioClip and AudioSource: nothing is heard here; a source keeps its clip and loop
// flag, whether it plays (a clip that does not loop ends after its length, on the game's clock), and a
// host-side record of the clips that PlayOneShot played. As Unity's, a disabled source does not play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal int samples;
        internal int channels;
        internal int frequency;

        AudioClip() { }

        /// <summary>The clip's length in seconds.</summary>
        internal float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>Host-side use of Unity's call: a named blank clip of lengthSamples samples at frequency Hz.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] bool m_Loop;

        bool m_Playing;
        float m_StartTime;
        readonly List<AudioClip> m_OneShots = new List<AudioClip>();

        /// <summary>The getter is for the host.</summary>
        public AudioClip clip
        {
            get { return m_audioClip; }
            set { m_audioClip = value; }
        }

        /// <summary>The getter is for the host.</summary>
        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        /// <summary>
        /// Host-side read (Unity has it; src/ doesn't call it): the clip plays, from Play until Stop, or until
        /// a clip that does not loop has run its length (Time.unscaledTime, as audio ignores the time scale).
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_audioClip == null || !isActiveAndEnabled) return false;
                return m_Loop || Time.unscaledTime - m_StartTime < m_audioClip.length;
            }
        }

        /// <summary>Host-side record: every clip that PlayOneShot played on this source, in order.</summary>
        public IReadOnlyList<AudioClip> oneShotsPlayed { get { return m_OneShots; } }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_Playing = true;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_OneShots.Add(clip);
        }
    }
}
