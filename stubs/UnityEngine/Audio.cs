// Stand-in for Unity's AudioClip and AudioSource: no sound is made, but playback state follows
// Time.time and the clip length.
namespace UnityEngine {
    public sealed class AudioClip : Object {
        /// Stand-in constructor: a clip is only a name and a length in seconds.
        public AudioClip(string name, float length) { this.name = name; this.length = length; }

        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour {
        bool m_Playing;
        bool m_Paused;
        float m_Start;
        float m_PausedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        /// True from Play until Stop, or until a non-looping clip's length has passed; false while paused.
        public bool isPlaying {
            get {
                if (m_Paused) return false;
                if (!m_Playing || clip == null) return false;
                return loop || Time.time < m_Start + clip.length;
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay) {
            m_Playing = true;
            m_Paused = false;
            m_Start = Time.time + delay;
        }

        public void Stop() {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause() {
            if (m_Paused) return;
            m_Paused = true;
            m_PausedAt = Time.time;
        }

        public void UnPause() {
            if (!m_Paused) return;
            m_Paused = false;
            m_Start += Time.time - m_PausedAt;
        }
    }
}
