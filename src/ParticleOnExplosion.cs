/*
 * Spawns a particle at an anchor point when the object explodes, and removes it when the object
 * crashes. Start resolves the tag list to one tag; if none resolves, explosions spawn nothing.
 * Optionally, the size is worked out from the last damage taken, or set to zero if the object has
 * already crashed.
 */
using System;
using UnityEngine;

public class ParticleOnExplosion : MonoBehaviour, IExplosionListener, ICrashListener
{
    public ParticleTag[] ParticleTags;
    /// <summary>
    /// Should this particle be instantiated as a child of the gameobject?
    /// </summary>
    public bool Child = true;
    private ParticleTag? _ParticleTag;
    /// <summary>
    /// The position relative to the transform to place the particle, in world coordinates.
    /// </summary>
    public Vector3 Anchor;
    /// <summary>
    /// The size of the particle to instantiate
    /// </summary>
    public int Size;
    /// <summary>
    /// When set, the Size field is worked out again on each explosion instead of using the value
    /// from the inspector.
    /// </summary>
    public bool UseLastDamageAmount;
    public float LastDamageRatio = 0.3f;
    public bool RandomRotation = true;

    private ParticleHandle ParticleHandle;

    [ComponentReference]
    private IDamageController DamageController;
    [ComponentReference]
    private ICrashable Crashable;

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        if (this._ParticleTag != null)
        {
            Vector3 location = this.transform.TransformPoint(this.Anchor);
            Quaternion rotation = Quaternion.identity;

            if (UseLastDamageAmount)
            {
                if (this.Crashable.IsCrashed)
                {
                    // Size is written to the field itself, so a crashed object keeps size 0 for
                    // any later explosion as well.
                    this.Size = 0;
                }
                else
                {
                    float lastDamageAmount = 0f;

                    if (this.DamageController.LastDamageAmount != null)
                    {
                        lastDamageAmount = this.DamageController.LastDamageAmount.Value;
                    }

                    // Last damage as a share of total health, divided by LastDamageRatio and
                    // scaled to 0..9. For example, 300 damage with 700 HitPoints and 300 Armour
                    // gives 0.3 / 0.3 * 9 = 9, and 150 damage gives 4.5, which Mathf.RoundToInt
                    // rounds to the even value 4.
                    Size = Mathf.RoundToInt(lastDamageAmount / (this.DamageController.HitPoints + DamageController.Armour) / this.LastDamageRatio * 9f);
                }
            }

            ParticleManager manager = ParticleManager.Instance;

            if (RandomRotation)
            {
                rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0);
            }

            // A child particle is parented to this transform and moves with it; otherwise it stays
            // at the world location.
            if (Child)
            {
                this.ParticleHandle = manager.InstantiateParticle(_ParticleTag.Value, this.Size, this.gameObject.transform, location, rotation);
            }
            else
            {
                this.ParticleHandle = manager.InstantiateParticle(_ParticleTag.Value, this.Size, location, rotation);
            }
        }
    }

    void Start()
    {
        _ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }

    private void OnDrawGizmosSelected()
    {
        Vector3 location = this.transform.TransformPoint(this.Anchor);

        DebugExtension.DrawPoint(location, 10);
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }

    void ICrashListener.OnCrash(GameObject ramSource)
    {
        // Deletes the handle stored by the most recent explosion; each new explosion overwrites
        // the stored handle.
        ParticleManager.Instance.DeleteParticle(this.ParticleHandle);
    }
}
