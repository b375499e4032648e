// Stand-in for UnityEngine (particles): ParticleSystem keeps its settings, play state and clock (scaled time) and the particles set on it; nothing emits or simulates them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
        }

        // A view on the system's main settings, as in the engine.
        public struct MainModule
        {
            private readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private uint m_RandomSeed;
        private readonly List<Particle> m_Particles = new List<Particle>();
        private readonly float m_Created = Time.time;
        [NonSerialized] private bool m_Woken, m_Playing, m_Paused;
        [NonSerialized] private float m_Time, m_Started;   // clock when the current run started, and the game time it started at

        public MainModule main { get { return new MainModule(this); } }
        [Obsolete] public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = value; } }
        public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; } }

        // Play on awake: a system that nobody has started or stopped plays from its creation.
        private void Wake()
        {
            if (m_Woken) return;
            m_Woken = true;
            m_Playing = true; m_Started = m_Created;
        }

        private float Elapsed { get { return m_Time + (Time.time - m_Started); } }
        public bool isPlaying { get { Wake(); return m_Playing && (m_Loop || Elapsed < m_Duration); } }
        // Nothing is emitted, so no particle outlives the run: a system is alive while it plays.
        public bool IsAlive() { return isPlaying; }

        // The system's clock: seconds since it started, wrapping at the duration when looping.
        public float time
        {
            get
            {
                Wake();
                if (!m_Playing) return m_Time;
                return m_Loop ? (m_Duration > 0f ? Elapsed % m_Duration : 0f) : Mathf.Min(Elapsed, m_Duration);
            }
            set { Wake(); m_Time = value; m_Started = Time.time; }
        }

        public void Play()
        {
            Wake();
            if (isPlaying) return;
            if (!m_Paused) m_Time = 0f;   // a fresh start, also after a finished run
            m_Playing = true; m_Paused = false; m_Started = Time.time;
        }

        public void Pause() { Wake(); if (!m_Playing) return; m_Time = time; m_Playing = false; m_Paused = true; }
        public void Stop() { Wake(); m_Playing = false; m_Paused = false; m_Time = 0f; }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(Math.Min(m_Particles.Count, m_MaxParticles), particles.Length);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) m_Particles.Add(particles[i]);
        }
    }
}
