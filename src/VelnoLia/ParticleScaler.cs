/*
 * Holds a scale value, limited to 0.01–10 in the inspector, and has no behaviour of its own.
 */
using UnityEngine;

namespace VelnoLia {
    public class ParticleScaler : MonoBehaviour {
        [Range(0.01f, 10f)]
        public float scale = 1;
    }
}
