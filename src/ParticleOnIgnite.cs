/*
 * Shows a fire particle while the object burns, and removes it when the fire goes out or the
 * object dies. The stored handle tracks the live particle. Ignition spawns only while the handle
 * is Empty, and extinguishing replaces it with a new default handle, so repeated ignitions do not
 * stack particles.
 */
using UnityEngine;
using System;

public class ParticleOnIgnite : MonoBehaviour, IFlammableListener, IDeathListener
{
    public ParticleTag[] ParticleTags;
    private ParticleTag? _ParticleTag;
    /// <summary>
    /// The position relative to the transform to place the particle, in world coordinates.
    /// </summary>
    public Vector3 Anchor = new Vector3(0, 0, 0);
    /// <summary>
    /// The size of the particle to instantiate
    /// </summary>
    public int Size;

    private ParticleHandle ParticleHandle;

    void IFlammableListener.OnExtinghished()
    {
        ParticleManager.Instance.DeleteParticle(this.ParticleHandle);
        // A fresh default handle is what OnIgnition tests with Empty before spawning again.
        this.ParticleHandle = new ParticleHandle();
    }

    void IFlammableListener.OnIgnition()
    {
        if (this._ParticleTag != null && this.ParticleHandle.Empty)
        {
            Quaternion rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0);

            Vector3 location = this.transform.TransformPoint(this.Anchor);

            this.ParticleHandle = ParticleManager.Instance.InstantiateParticle(_ParticleTag.Value, this.Size, this.transform, location, rotation);
        }
    }

    void Start()
    {
        _ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }

    void IDeathListener.OnDeath()
    {
        // Unlike extinguishing, death does not reset the handle.
        ParticleManager.Instance.DeleteParticle(this.ParticleHandle);
    }
}
