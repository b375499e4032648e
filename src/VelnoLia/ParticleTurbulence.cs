/*
 * Each frame while the system plays, copies its live particles into a reusable buffer, displaces
 * them with Perlin noise sampled around each position, and writes them back. UpdateParticles is
 * the override point for subclasses that change particles another way.
 */
using UnityEngine;

namespace VelnoLia
{
    /// <summary>
    /// Applies turbulence to the position of each particle in the attached Particle System, using a perlin noise-based vector field.
    /// Perlin noise is in 2D so the 3D turbulence field is created using a slice through the perlin field along its diagonal axis.
    /// It's recommended to set Simulation Space to World in the particle system's emitter.
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    [ExecuteInEditMode]
    public class ParticleTurbulence : MonoBehaviour
    {
        private ParticleSystem system;
        /// <summary>
        /// Sized to maxParticles and reused across frames, so no array is allocated per update.
        /// </summary>
        private ParticleSystem.Particle[] particles;
        /// <summary>
        /// Frequency of the turbulence field.
        /// </summary>
        [Tooltip("Frequency of the turbulence field")]
        public float frequency = 0.5f;
        /// <summary>
        /// Strength of the turbulence; scales the displacement applied to the particles each second.
        /// </summary>
        [Tooltip("Amount particles are affected by turbulence")]
        public float amplitude = 10;
        /// <summary>
        /// Speed at which the turbulence field changes over time. Set 0 for a turbulence that always looks the same.
        /// </summary>
        [Tooltip("Speed at which the turbulence field changes over time")]
        public float evolutionSpeed = 1;

        void Start()
        {
            system = GetComponent<ParticleSystem>();
            particles = new ParticleSystem.Particle[system.maxParticles];
        }

        void Update()
        {
            // With ExecuteInEditMode, Update can run in the editor before Start, so the system and
            // buffer are fetched lazily; the buffer is rebuilt when maxParticles changes so
            // GetParticles can return every live particle.
            if (system == null) system = GetComponent<ParticleSystem>();
            if (particles == null || system.maxParticles != particles.Length) particles = new ParticleSystem.Particle[system.maxParticles];
            if (system.isPlaying)
            {
                // Only the first particleCount entries are valid; the rest of the buffer is
                // neither updated nor written back.
                int particleCount = system.GetParticles(particles);
                UpdateParticles(particles, particleCount);
                system.SetParticles(particles, particleCount);
            }
        }
        /// <summary>
        /// You can inherit from this class and override this method to implement your own ways to modify the particles.
        /// </summary>
        protected virtual void UpdateParticles(ParticleSystem.Particle[] particles, int particleCount)
        {
            float deltaTime = Time.deltaTime;
            float time = Time.time;
            // Shifts every sample point along the (1,1,1) diagonal over time; with evolutionSpeed
            // 1, two seconds in, each point is sampled 2 units further along it before frequency
            // scaling.
            Vector3 offset = (evolutionSpeed * time) * Vector3.one;
            // Amplitude is per second: at amplitude 10 and 60 frames per second, each axis moves
            // by at most about ±0.083 a frame, since the noise minus 0.5 lies near −0.5 to 0.5.
            float amplitudeScaled = amplitude * deltaTime;
            for (int i = 0; i < particleCount; i++)
            {
                var P = particles[i];
                //get a base position for the 3D slice through the perlin field
                Vector3 pos = P.position;
                //offset the slice using the turbulence's time
                Vector3 p = (pos + offset) * frequency;

                //sample a different location in the perlin field for each dimension
                pos.x += amplitudeScaled * (Mathf.PerlinNoise(p.y, p.z) - 0.5f);
                pos.y += amplitudeScaled * (Mathf.PerlinNoise(p.z, p.x) - 0.5f);
                pos.z += amplitudeScaled * (Mathf.PerlinNoise(p.x, p.y) - 0.5f);

                particles[i].position = pos;
            }
        }
    }
}
