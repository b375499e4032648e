using System;
using UnityEngine;

public class ParticleOnDeath : MonoBehaviour, IDeathListener,  IExplosionListener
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
    /// <summary>
    /// Not read in this class.
    /// </summary>
    public float DeathTime = -1;

    private ParticleHandle ParticleHandle;

    public bool DeleteOnExplode;

    void IDeathListener.OnDeath()
    {
        if (this._ParticleTag != null)
        {
            Vector3 location = this.transform.TransformPoint(this.Anchor);
            Quaternion rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0);

            // Overwrites any earlier handle if death is reported more than once.
            this.ParticleHandle = ParticleManager.Instance.InstantiateParticle(this._ParticleTag.Value, this.Size, this.transform, location, rotation);
        }
    }

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        if (this.DeleteOnExplode)
        {
            // The second argument differs from the default deletion used elsewhere.
            ParticleManager.Instance.DeleteParticle(this.ParticleHandle, true);
        }
    }

    void Start()
    {
        _ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }
}
