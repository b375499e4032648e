using System;
using UnityEngine;

public class ParticleOnImmobilize : MonoBehaviour, IImmobilizeListener, IDeathListener
{
    public ParticleTag[] ParticleTags;
    private ParticleTag? _ParticleTag;
    /// <summary>
    /// The size of the particle to instantiate
    /// </summary>
    public int Size;
    /// <summary>
    /// The position relative to the transform to place the particle, in world coordinates.
    /// </summary>
    public Vector3 Anchor;

    private ParticleHandle ParticleHandle;

    void IImmobilizeListener.OnImmobilized(bool value)
    {
        // Only becoming immobilized spawns; being freed leaves the effect until death.
        if (value)
        {
            if (this._ParticleTag != null)
            {
                Vector3 location = this.transform.TransformPoint(this.Anchor);
                Quaternion rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0);

                // A second immobilization replaces the earlier particle with a new one.
                ParticleManager.Instance.DeleteParticle(this.ParticleHandle);
                this.ParticleHandle = ParticleManager.Instance.InstantiateParticle(_ParticleTag.Value, this.Size, this.transform, location, rotation);
            }
        }
    }

    void IDeathListener.OnDeath()
    {
        ParticleManager.Instance.DeleteParticle(this.ParticleHandle);
    }

    void Start()
    {
        _ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }
}
