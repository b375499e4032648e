// Stand-in for UnityEngine (audio): AudioSource keeps its settings and plays silently, on unscaled time, until stopped or the clip's end.
using System;
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] private bool m_Loop, m_Mute;
        [NonSerialized] private float m_Time;          // play position when the current run started (or when not running)
        [NonSerialized] private float m_Started;       // unscaled time at which the current run started
        [NonSerialized] private bool m_Running, m_Paused;
        [NonSerialized] private float m_OneShotEnd = -1f;   // unscaled time at which the last one-shot ends

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { Rebase(); m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { Rebase(); m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        private float Position { get { return m_Time + (Time.unscaledTime - m_Started) * Mathf.Abs(m_Pitch); } }

        public bool isPlaying { get { return m_Running && m_Clip != null && (m_Loop || Position < m_Clip.length) || Time.unscaledTime < m_OneShotEnd; } }

        public float time
        {
            get
            {
                if (!m_Running) return m_Time;
                if (!isPlaying) return 0f;
                return m_Loop && m_Clip.length > 0f ? Position % m_Clip.length : Position;
            }
            set { m_Time = value; m_Started = Time.unscaledTime; }
        }

        private void Rebase() { if (m_Running) { m_Time = time; m_Started = Time.unscaledTime; } }

        public void Play()
        {
            if (m_Running) m_Time = 0f;
            m_Running = true; m_Paused = false; m_Started = Time.unscaledTime;
        }

        public void Stop() { m_Running = false; m_Paused = false; m_Time = 0f; }
        public void Pause() { if (!m_Running) return; m_Time = time; m_Running = false; m_Paused = true; }
        public void UnPause() { if (!m_Paused) return; m_Paused = false; m_Running = true; m_Started = Time.unscaledTime; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // The volumeScale argument is ignored in this stub, which plays nothing, while in
            // Unity it scales the loudness of the one-shot.
            if (clip != null && m_Pitch != 0f) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.unscaledTime + clip.length / Mathf.Abs(m_Pitch));
        }
    }
}
