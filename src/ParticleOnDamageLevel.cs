using System;
using UnityEngine;

public class ParticleOnDamageLevel : MonoBehaviour, IDamageListener, IDeathListener
{
    public ParticleTag[] ParticleTags;
    private ParticleTag? _ParticleTag;
    /// <summary>
    /// The size of the particle to instantiate
    /// </summary>
    public int Size = 5;
    public float ArmourLevel;
    public float HitPointsLevel = 1f;
    public Vector3 Anchor;

    private ParticleHandle ParticleHandle;

    private bool AlreadyInstantiated;

    [ComponentReference]
    private IDamageController DamageController;

    void IDamageListener.OnDamage(float amount, ArmourPiercingIdent piercing)
    {
        // Spawns at most once per lifetime.
        if (AlreadyInstantiated || _ParticleTag == null)
        {
            return;
        }

        // Fires only when both ratios are at or below their levels, allowing a 0.01 margin. With
        // ArmourLevel 0 and HitPointsLevel 1, for example, the effect shows once armour is gone. A
        // zero Armour max counts as no armour left; a zero HitPoints max gives NaN or infinity in
        // the ratio.
        if ((this.DamageController.Armour > 0 ? this.DamageController.ArmourLeft / this.DamageController.Armour : 0f) < this.ArmourLevel + 0.01f && this.DamageController.HitPointsLeft / this.DamageController.HitPoints < this.HitPointsLevel + .01f)
        {
            Vector3 location = this.transform.TransformPoint(this.Anchor);
            Quaternion rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0);

            this.ParticleHandle = ParticleManager.Instance.InstantiateParticle(_ParticleTag.Value, this.Size, this.transform, location, rotation);
            this.AlreadyInstantiated = true;
        }
    }

    void IDeathListener.OnDeath()
    {
        // Deletes the handle even if nothing was spawned, leaving it empty.
        ParticleManager.Instance.DeleteParticle(this.ParticleHandle);
    }

    void Start()
    {
        _ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
