using UnityEngine;

public class ParticleOnStart : MonoBehaviour, IBulletCollisionListener
{
    public ParticleTag[] ParticleTags;
    /// <summary>
    /// The size of the particle to instantiate
    /// </summary>
    public int Size;
    /// <summary>
    /// Should the size be based on the damage of the bullet?
    /// </summary>
    public bool UseDamageSize;
    public bool DeleteOnCollision;
    public bool DetachOnCollision;
    public ParticleHandle ParticleHandle;
    /// <summary>
    /// The maximum damage to base the visual on, used if UseDamageSize is true
    /// </summary>
    public float MaxDamage = 500f;
    /// <summary>
    /// The position relative to the transform to place the particle, in world coordinates.
    /// </summary>
    public Vector3 Anchor;

    void Start()
    {
        if (UseDamageSize)
        {
            IAddDamageController addDamageController = this.gameObject.GetComponent<IAddDamageController>();
            // Integer rounding: with the default MaxDamage of 500, a damage of 1200 gives size 2,
            // and under 250 gives 0.
            this.Size = Mathf.RoundToInt(addDamageController.DamageAmount / this.MaxDamage);
        }

        // Spawned in Start, so the damage size above must be set first.
        var particleTag = ParticleManager.Instance.ResolveParticle(this.ParticleTags);

        if (particleTag != null)
        {
            Vector3 location = this.transform.TransformPoint(this.Anchor);

            this.ParticleHandle = ParticleManager.Instance.InstantiateParticle(particleTag.Value, this.Size, this.transform, location, this.transform.rotation);
        }
    }

    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        if (DetachOnCollision)
        {
            // Detaching before deleting, when both are set, lets the delete act on an effect no
            // longer attached to the bullet.
            ParticleManager.Instance.DetachParticle(this.ParticleHandle);
        }

        if (DeleteOnCollision)
        {
            ParticleManager.Instance.DeleteParticle(this.ParticleHandle, true);
        }
    }
}
