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
        float m_OneShotEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        float Now { get { return m_Paused ? m_PausedAt : Time.time; } }

        /// True from Play until Stop, or until a non-looping clip's length has passed; false while paused.
        public bool isPlaying {
            get {
                if (m_Paused) return false;
                if (Time.time < m_OneShotEnd) return true;
                if (!m_Playing || clip == null) return false;
                return loop || Time.time < m_Start + clip.length;
            }
        }

        /// Seconds into the clip.
        public float time {
            get {
                if (!m_Playing || clip == null) return 0f;
                float t = Mathf.Max(0f, Now - m_Start);
                if (loop) return clip.length > 0f ? t % clip.length : 0f;
                return Mathf.Min(t, clip.length);
            }
            set { m_Start = Now - value; }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay) {
            m_Playing = true;
            m_Paused = false;
            m_Start = Time.time + delay;
        }

        /// Plays the clip over whatever is playing.
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) {
            if (clip != null) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
        }

        public void Stop() {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = float.NegativeInfinity;
        }

        public void Pause() {
            if (m_Paused) return;
            m_Paused = true;
            m_PausedAt = Time.time;
        }

        public void UnPause() {
            if (!m_Paused) return;
            m_Paused = false;
            float d = Time.time - m_PausedAt;
            m_Start += d;
            m_OneShotEnd += d;
        }
    }
}
