/*
 * Breakable fence with two one-time reactions. A bullet-layer trigger hit, any damage, a bullet
 * collision or an IExplosive call makes it explode: the wreck deformation is tweened in, an
 * explosion particle is spawned and the skinned meshes are tinted toward BurnMaterial. A unit
 * entering the trigger crashes it instead, handing it to physics with the solid crash collider.
 * The first solid collision with a unit then starts a timer that freezes the fence TriggerDelay
 * seconds later. Each reaction has its own flag, so one fence can both explode and crash.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class FenceController : MonoBehaviour, IExplosive, IDamageable, IBulletCollisionListener
{
    public Rigidbody Rigidbody;

    public Collider CrashCollider;

    public Collider TriggerCollider;

    WreckMeshDeformation[] Deformations;
    MeshDeformer[] Deformers;

    public bool AlreadyExploded = false;

    public bool AlreadyCrashed = false;

    public ParticleTag[] ExplosionParticleTags;

    private ParticleTag? _ExplosionParticleTag;

    SkinnedMeshRenderer[] SkinnedMeshRenderers;

    public Material BurnMaterial;

    public int ParticleSize = 5;
    public float MeshDeformationDuration = 1.5f;

    ParticleHandle ParticleHandle;

    public LayerMask BulletLayer;
    public LayerMask UnitLayer;

    bool AlreadyTriggerDelay = false;

    public float TriggerDelay = 5;

    void Start()
    {
        Deformations = gameObject.GetComponentsInChildren<WreckMeshDeformation>();
        Deformers = gameObject.GetComponentsInChildren<MeshDeformer>();

        // Resolved once here; a null tag makes Explode skip the particle effect.
        _ExplosionParticleTag = ParticleManager.Instance.ResolveParticle(ExplosionParticleTags);
    }
    
    void Crash()
    {
        AlreadyCrashed = true;
        // The rigidbody stops being kinematic and the solid collider replaces the trigger, so
        // units can push the fence over.
        Rigidbody.isKinematic = false;
        CrashCollider.enabled = true;
        TriggerCollider.enabled = false;
        
        SetDeformation(MeshDeformationDuration);
        ParticleManager.Instance.DeleteParticle(ParticleHandle, false);
    }

    void SetDeformation(float duration)
    {
        for (int i = 0; i < Deformers.Length; i++)
        {
            MeshDeformer deformer = Deformers[i];
            deformer.enabled = true;
            deformer.SwitchRenderer();
        }

        for (int i = 0; i < Deformations.Length; i++)
        {
            WreckMeshDeformation deformation = Deformations[i];

            // Each deformation's _DeformationAmount tweens from its current value to 1 over the
            // given duration, which is 1.5 s by default.
            DOTween.To(
                () =>
                {
                    return deformation._DeformationAmount;
                },
                (value) =>
                {
                    deformation._DeformationAmount = value;
                },
                1, duration);
        }
    }

    void Explode()
    {
        AlreadyExploded = true;

        SetDeformation(MeshDeformationDuration);
        
        if (_ExplosionParticleTag != null)
        {
            // The particle is placed one unit below the fence's position.
            Vector3 offset = transform.position - new Vector3(0, 1, 0);

            ParticleHandle = ParticleManager.Instance.InstantiateParticle(
                _ExplosionParticleTag.Value,
                ParticleSize,
                transform,
                offset,
                transform.rotation);
        }

        // Skinned renderers are found on the first explosion and then cached.
        if (SkinnedMeshRenderers == null)
        {
            SkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        }

        if (SkinnedMeshRenderers.Length > 0)
        {
            // The target look is read once from BurnMaterial. Every material slot of every skinned
            // renderer then tweens its color, emission, glossiness and metallic toward it over one
            // second.
            Color newColor = BurnMaterial.GetColor("_Color");
            Color emissionColor = BurnMaterial.GetColor("_EmissionColor");
            float glossiness = BurnMaterial.GetFloat("_Glossiness");
            float metallic = BurnMaterial.GetFloat("_Metallic");

            for (int i = 0; i < SkinnedMeshRenderers.Length; i++)
            {
                SkinnedMeshRenderer renderer = SkinnedMeshRenderers[i];
                for (int j = 0; j < renderer.sharedMaterials.Length; j++)
                {
                    renderer.materials[j].DOColor(newColor, 1);
                    renderer.materials[j].DOColor(emissionColor, "_EmissionColor", 1);
                    renderer.materials[j].DOFloat(glossiness, "_Glossiness", 1);
                    renderer.materials[j].DOFloat(metallic, "_Metallic", 1);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Each layer bit is tested against a mask. The bullet test comes first, so an object in
        // both masks can only crash a fence that has already exploded.
        if (!AlreadyExploded &&
         ((1 << other.gameObject.layer) & BulletLayer) != 0)
        {
            Explode();
        }
        else if (!AlreadyCrashed &&
             ((1 << other.gameObject.layer) & UnitLayer) != 0)
        {
            Crash();
        }
    }

    IEnumerator SetTriggerDelay()
    {
        yield return new WaitForSeconds(TriggerDelay);
        // After TriggerDelay seconds, 5 by default, the fence turns kinematic and loses its crash
        // collider, so the fallen wreck stops moving and colliding.
        Rigidbody.isKinematic = true;
        TriggerCollider.isTrigger = true;
        CrashCollider.enabled = false;
    }

    #region IExplosive implementation

    public bool IsExploded
    {
        get 
        {
            return AlreadyExploded;
        }
    }

    #endregion

    #region IDamageable implementation

    public IDamageable ParentDamageable
    {
        get 
        {
            return null;
        }
    }

    #endregion

    void OnCollisionEnter(Collision collision)
    {
        // Only the first solid collision with a unit starts the timer.
        if (!AlreadyTriggerDelay &&
            ((1 << collision.collider.gameObject.layer) & UnitLayer) != 0)
        {
            AlreadyTriggerDelay = true;
            StartCoroutine(SetTriggerDelay());
        }
    }

    void IExplosive.Explode()
    {
        // Every route into the explosion checks AlreadyExploded first, so the effects play only
        // once, whatever triggers them.
        if (!AlreadyExploded) 
        { 
            Explode(); 
        }
    }

    public void Explode(Vector3 position)
    {
        if (!AlreadyExploded)
        {
            Explode(); 
        }
    }

    public void AddDamage(float amount, ArmourPiercingIdent piercing)
    {
        if (!AlreadyExploded)
        {
            Explode(); 
        }
    }

    #region IBulletCollisionListener implementation
    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        if (!AlreadyExploded)
        {
            Explode();
        }
    }
    #endregion
}
