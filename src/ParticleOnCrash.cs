using System;
using UnityEngine;
using UnityEngine.Serialization;

public class ParticleOnCrash : MonoBehaviour, ICrashListener
{
    [FormerlySerializedAs("ParticleTag")]
    public ParticleTag[] ParticleTags;
    public ParticleTag? _ParticleTag;
    /// <summary>
    /// The size of the particle to instantiate
    /// </summary>
    public int Size;
    /// <summary>
    /// The position relative to the transform to place the particle, in world coordinates.
    /// </summary>
    public Vector3 Anchor;

    void ICrashListener.OnCrash(GameObject ramSource)
    {
        // Null when Start resolved no tag, in which case a crash spawns nothing.
        if (this._ParticleTag != null)
        {
            ParticleManager manager = ParticleManager.Instance;

            Vector3 location = this.transform.TransformPoint(this.Anchor);
            // Random yaw keeps repeated effects from all facing the same way.
            Quaternion rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0);

            // The particle is parented to this transform, so it follows the wreck.
            manager.InstantiateParticle(this._ParticleTag.Value, this.Size, this.transform, location, rotation);
        }
    }

    void Start()
    {
        // Resolved in Start, so a crash before Start spawns nothing.
        this._ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }
}
