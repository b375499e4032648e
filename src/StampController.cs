/*
 * Turns a stump burnt and deformed when hit. A bullet-layer trigger, any damage or a bullet
 * collision explodes it once: deformation, a tween of its materials toward BurnMaterial and an
 * explosion particle. A unit-layer trigger only deforms it, and Explode also sets AlreadyCrashed,
 * so a later unit hit does nothing.
 */
using UnityEngine;
using DG.Tweening;

public class StampController : MonoBehaviour, IDamageable, IBulletCollisionListener
{
    bool AlreadyExploded = false;
    bool AlreadyCrashed = false;

    public MeshDeformer Deformer;
    public BurntTreeMeshDeformation Deformation;
    SkinnedMeshRenderer SkinnedMeshRenderer;

    public LayerMask BulletLayer;
    public LayerMask UnitLayer;

    public MeshFilter MeshFilter;
    public Collider TriggerCollider;
    public Material BurnMaterial;

    public float MeshDeformationDuration = 1;

    private void SetDeformation(float duration)
    {
        Deformer.enabled = true;
        Deformer.SwitchRenderer();
        // Tweens the deformation amount from its current value to 1 over duration seconds with
        // DOTween.
        DOTween.To(() => Deformation._DeformationAmount, x => Deformation._DeformationAmount = x, 1f, duration);
    }

    public void Explode()
    {
        AlreadyExploded = true;
        AlreadyCrashed = true;
        SetDeformation(MeshDeformationDuration);
        if (SkinnedMeshRenderer == null)
        {
            SkinnedMeshRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
        }
        if (SkinnedMeshRenderer != null)
        {
            Color color = BurnMaterial.GetColor("_Color");
            float glossiness = BurnMaterial.GetFloat("_Glossiness");
            float metallic = BurnMaterial.GetFloat("_Metallic");
            for (int index = 0; index < SkinnedMeshRenderer.sharedMaterials.Length; ++index)
            {
                // Reading materials gives this renderer its own copies, so the one-second tweens
                // leave the shared assets unchanged.
                SkinnedMeshRenderer.materials[index].DOColor(color, 1);
                SkinnedMeshRenderer.materials[index].DOFloat(glossiness, "_Glossiness", 1);
                SkinnedMeshRenderer.materials[index].DOFloat(metallic, "_Metallic", 1);
            }
        }
        // Spawned under this transform at its pose, using MobilityType.Static as the size index.
        ParticleManager.Instance.InstantiateParticle(ParticleTag.StumpExplosion, (int)MobilityType.Static, transform, transform.position, transform.rotation);
    }

    #region IDamageable implementation

    public IDamageable ParentDamageable { get { return null; } }

    void Crash()
    {
        AlreadyCrashed = true;
        SetDeformation(MeshDeformationDuration);
    }

    #endregion
    public void OnTriggerEnter(Collider other)
    {
        // hit by projectile
        if (!AlreadyExploded && ((1 << other.gameObject.layer) & BulletLayer) != 0)
        {
            Explode();
        }
        // hit by unit
        else if (!AlreadyCrashed && ((1 << other.gameObject.layer) & UnitLayer) != 0)
        {
            // Reached only when the bullet branch did not run, so a bullet hitting an exploded
            // stump is stopped here by AlreadyCrashed.
            Crash();
        }
    }

    public void AddDamage(float amount, ArmourPiercingIdent piercing)
    {
        if (!AlreadyExploded)
        {
            // Any amount and piercing trigger the same single explosion.
            Explode();
        }
    }

    public void OnBulletCollision(Collision collision)
    {
        if (!AlreadyExploded)
        {
            Explode();
        }
    }
}
