/*
 * Lets an object be wrecked in two ways. A trigger contact from the bullet layer, or any damage,
 * explosion or bullet-collision call, explodes it: it deforms, spawns a particle and tweens its
 * materials toward BurnMaterial. A trigger contact from the unit layer only crashes it, which
 * means deformation alone. The first physical collision with a unit starts a one-time delay, after
 * which all rigidbodies turn kinematic and all colliders become triggers, so later unit contacts
 * arrive through OnTriggerEnter. Start caches the child components used by every path.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class DestructibleObject : MonoBehaviour, IExplosive, IDamageable, IBulletCollisionListener
{
    private Rigidbody[] Rigidbodies;
    private Collider[] Colliders;
    private WreckMeshDeformation[] Deformations;
    private MeshDeformer[] Deformers;

    public int ParticleSize = 5;
    public float MeshDeformationDuration = 1.5f;
    public float TriggerDelay = 1;
    public bool AlreadyExploded = false;
    public bool AlreadyCrashed = false;
    public ParticleTag[] ExplosionParticleTags;
    /// <summary>
    /// Null when no particle was resolved, in which case Explode spawns nothing.
    /// </summary>
    private ParticleTag? _ExplosionParticleTag;
    private SkinnedMeshRenderer[] SkinnedMeshRenderers;
    public Material BurnMaterial;
    public LayerMask BulletLayer;
    public LayerMask UnitLayer;
    private bool AlreadyTriggerDelay = false;

    void Start()
    {
        Rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
        Colliders = gameObject.GetComponentsInChildren<Collider>();
        Deformations = gameObject.GetComponentsInChildren<WreckMeshDeformation>();
        Deformers = gameObject.GetComponentsInChildren<MeshDeformer>();
        // Requires ParticleManager.Instance to exist by Start.
        _ExplosionParticleTag = ParticleManager.Instance.ResolveParticle(ExplosionParticleTags);
    }

    private void Crash()
    {
        AlreadyCrashed = true;
        SetDeformation(MeshDeformationDuration);
    }

    /// <summary>
    /// Enables and switches every MeshDeformer, then tweens every deformation amount from its
    /// current value to 1 over the given duration.
    /// </summary>
    private void SetDeformation(float duration)
    {
        for(int i = 0; i < Deformers.Length; i++)
        {
            MeshDeformer meshDeformer = Deformers[i];
            meshDeformer.enabled = true;
            meshDeformer.SwitchRenderer();
        }

        for(int i = 0; i < Deformations.Length; i++)
        {
            WreckMeshDeformation deformation = Deformations[i];
            DOTween.To(
                    () => deformation._DeformationAmount,
                    x => deformation._DeformationAmount = x,
                    1f,
                    duration
            );
        }
    }

    private void Explode()
    {
        AlreadyExploded = true;
        // An explosion also counts as a crash, so a later unit contact does not start a second
        // deformation.
        AlreadyCrashed = true;

        SetDeformation(MeshDeformationDuration);

        if(_ExplosionParticleTag != null)
        {
            ParticleManager.Instance.InstantiateParticle(_ExplosionParticleTag.Value, ParticleSize, transform, transform.position, transform.rotation);
        } 

        // Fetched lazily on the first explosion.
        if(SkinnedMeshRenderers == null)
        {
            SkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        }

        if(SkinnedMeshRenderers.Length > 0)
        {
            // Reads the burn target values once from BurnMaterial, then tweens each material of
            // each renderer toward them over one second.
            Color color = BurnMaterial.GetColor("_Color");
            Color colorEmission = BurnMaterial.GetColor("_EmissionColor");
            float release = BurnMaterial.GetFloat("_Glossiness");
            float scale = BurnMaterial.GetFloat("_Metallic");
            for (int i = 0; i < SkinnedMeshRenderers.Length; i++)
            {
                SkinnedMeshRenderer skinnedMeshRenderer = SkinnedMeshRenderers[i];
                for (int j = 0; j < skinnedMeshRenderer.sharedMaterials.Length; j++)
                {
                    // The materials property hands out per-renderer material instances, so the
                    // shared material assets are not tweened.
                    skinnedMeshRenderer.materials[j].DOColor(color, 1f);
                    skinnedMeshRenderer.materials[j].DOColor(colorEmission, "_EmissionColor", 1f);
                    skinnedMeshRenderer.materials[j].DOFloat(release, "_Glossiness", 1f);
                    skinnedMeshRenderer.materials[j].DOFloat(scale, "_Metallic", 1f);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // The layer test checks whether the bit for the other object's layer is set in the mask;
        // for example, layer 8 is bit value 256. The bullet check comes first, so a bullet contact
        // never counts as a crash.
        if(AlreadyExploded == false && ((1<<other.gameObject.layer) & BulletLayer) != 0)
        {
            Explode();
        }
        else if(AlreadyCrashed == false && ((1<<other.gameObject.layer) & UnitLayer) != 0)
        {
            // we crashed
            Crash();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Guarded by a flag, so the delay coroutine starts only once.
        if(AlreadyTriggerDelay == false && ((1 << collision.collider.gameObject.layer) & UnitLayer) != 0)
        {
            AlreadyTriggerDelay = true;
            StartCoroutine(SetTriggerDelay());
        }
    }

    private IEnumerator SetTriggerDelay()
    {
        yield return new WaitForSeconds(TriggerDelay);
        // After the delay, physics stops moving the parts and contacts from then on are reported
        // as triggers.
        for(int i = 0; i < Rigidbodies.Length; i++)
        {
            Rigidbody rb = Rigidbodies[i];
            rb.isKinematic = true;
        }
        for(int i = 0; i < Colliders.Length; i++)
        {
            Collider c = Colliders[i];
            c.isTrigger = true;
        }
    }

    public bool IsExploded { get { return AlreadyExploded; } }
    public IDamageable ParentDamageable { get { return null; } }

    /// <summary>
    /// Every entry point ignores its arguments and explodes once, so any amount of damage is
    /// enough.
    /// </summary>
    void IExplosive.Explode()
    {
        if(!AlreadyExploded)
            Explode();
    }

    public void Explode(Vector3 position)
    {
        if(!AlreadyExploded)
            Explode();
    }

    public void AddDamage(float amount, ArmourPiercingIdent piercing)
    {
        if(!AlreadyExploded)
            Explode();
    }

    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        if(!AlreadyExploded)
            Explode();
    }
}
