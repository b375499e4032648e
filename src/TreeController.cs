/*
 * Drives a single tree object through two reactions. A bullet hit or any damage explodes it once:
 * it tints every material toward BurnMaterial, deforms the mesh, lets physics topple it and spawns
 * an explosion effect. A unit touching its trigger makes it fall without burning. Both paths start
 * a coroutine that watches the tilt, deforms the mesh when the tree leans and drops it to the
 * EnvironmentLight layer once it lies nearly flat. The two flags keep each reaction from
 * repeating.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TreeController : MonoBehaviour, IDamageable, IBulletCollisionListener {
    [UnityEngine.Serialization.FormerlySerializedAs("bulletLayer")]
    public LayerMask BulletLayer;
    [UnityEngine.Serialization.FormerlySerializedAs("unitLayer")]
    public LayerMask UnitLayer;

    [UnityEngine.Serialization.FormerlySerializedAs("meshFilter")]
    public MeshFilter MeshFilter;
	[UnityEngine.Serialization.FormerlySerializedAs("rb")]
	public Rigidbody Rigidbody;
    [UnityEngine.Serialization.FormerlySerializedAs("coll")]
    public Collider TriggerCollider;
    public Collider FallCollider;
    [UnityEngine.Serialization.FormerlySerializedAs("playOnTilt")]
    public PlayOnTilt PlayOnTilt;
    public Material BurnMaterial;

    [UnityEngine.Serialization.FormerlySerializedAs("finalMeshDeformationAmount")]
    public float FinalMeshDeformationAmount = 0.45f;
    [UnityEngine.Serialization.FormerlySerializedAs("meshDeformationTime")]
    public float MeshDeformationDuration = 1f;
    
    public float MinTreeFallTiltAngle = 70f;
    public float MinDeformationTiltAngle = 10f;

    private bool AlreadyExploded = false;
    private bool AlreadyFallen = false;
    private Renderer[] Renderers;
    private MeshDeformer[] MeshDeformers;
    private BurntTreeMeshDeformation[] BurntTreeMeshDeformations;

    private void SetDeformation(float duration)
    {
        if(MeshDeformers == null)
        {
            // Found lazily on first use and cached for later calls; SetFallCollider fills the same
            // cache because the tilt coroutine reads MeshDeformers.
            MeshDeformers = this.gameObject.GetComponentsInChildren<MeshDeformer>();
            BurntTreeMeshDeformations = this.gameObject.GetComponentsInChildren<BurntTreeMeshDeformation>();
        }
        for(int i = 0; i < MeshDeformers.Length; i++)
        {
            MeshDeformer deformer = MeshDeformers[i];
            deformer.enabled = true;
            deformer.SwitchRenderer();
        }

        for (int i = 0; i < BurntTreeMeshDeformations.Length; i++)
        {
            BurntTreeMeshDeformation deformer = BurntTreeMeshDeformations[i];
            // Tweens each burnt deformation amount from its current value to
            // FinalMeshDeformationAmount over the given duration.
            DOTween.To(() => deformer._DeformationAmount, (x) => deformer._DeformationAmount = x, FinalMeshDeformationAmount, duration);
        }
    }

    private void SetFallCollider()
    {
        if(MeshDeformers == null)
        {
            MeshDeformers = this.gameObject.GetComponentsInChildren<MeshDeformer>();
            BurntTreeMeshDeformations = this.gameObject.GetComponentsInChildren<BurntTreeMeshDeformation>();
        }
        StartCoroutine(TreeFallOnTilt());
        PlayOnTilt.enabled = true;
        // The rigidbody becomes dynamic so physics can topple the tree; the fall collider then
        // takes the contacts.
        Rigidbody.isKinematic = false;
        FallCollider.enabled = true;
    }

    public void Explode()
    {
        AlreadyExploded = true;
        // Setting both flags means later trigger contacts neither explode nor fell the tree again.
        AlreadyFallen = true;
        SetFallCollider();
        SetDeformation(MeshDeformationDuration);
        if (Renderers == null)
            Renderers = gameObject.GetComponentsInChildren<Renderer>();
        if(Renderers.Length > 0)
        {
            Color col = BurnMaterial.GetColor("_Color");
            float gloss = BurnMaterial.GetFloat("_Glossiness");
            float metal = BurnMaterial.GetFloat("_Metallic");
            for (int i = 0; i < Renderers.Length; i++)
            {
                Renderer r = Renderers[i];
                for (int j = 0; j < r.sharedMaterials.Length; j++)
                {
                    // Reading materials gives this renderer its own material copies, so the tint
                    // affects only this tree. Colour, gloss and metallic each tween to the burn
                    // values over one second.
                    Material m = r.materials[j];
                    m.DOColor(col, 1f);
                    m.DOFloat(gloss, "_Glossiness", 1f);
                    m.DOFloat(metal, "_Metallic", 1f);
                }
            }
        }

        ParticleManager.Instance.InstantiateParticle(ParticleTag.TreeExplosion, 1, transform, transform.position, transform.rotation);
    }

    public IDamageable ParentDamageable
    {
        get
        {
            return null;
        }
    }

    private IEnumerator TreeFallOnTilt()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.5f);
            float tilt = Vector3.Angle(Vector3.up, gameObject.transform.up);
            // Starts the slower deformation, at twice the normal duration, only if deformation is
            // not already on. Example: with the defaults, a tilt of 15° starts it.
            if(tilt > MinDeformationTiltAngle && MeshDeformers.Length > 0 && !MeshDeformers[0].enabled)
            {
                SetDeformation(MeshDeformationDuration * 2f);
            }
            // Past the fall angle the trigger is switched off so no more contacts reach this tree.
            if (tilt > MinTreeFallTiltAngle && TriggerCollider.enabled)
            {
                TriggerCollider.enabled = false;
                gameObject.layer = LayerMask.NameToLayer("EnvironmentLight");
            }
            // The check runs every half second and stops once the tilt passes both thresholds.
            // Example: with the defaults of 10° and 70°, a tilt of 75° ends it.
            if (tilt > Mathf.Max(MinTreeFallTiltAngle, MinDeformationTiltAngle))
                break;
        }
    }

    private void Fall()
    {
        AlreadyFallen = true;
        SetFallCollider();
    }

    public void OnTriggerEnter(Collider other)
    {
        // Layer test: the bit for the other object's layer must be set in the mask. Bullets are
        // checked first, so a bullet explodes a tree even if it has already fallen.
        if (!AlreadyExploded && (1 << other.gameObject.layer & BulletLayer) != 0)
        {
            Explode();
        }
        else if(!AlreadyFallen && (1 << other.gameObject.layer & UnitLayer) != 0)
        {
            Fall();
        }
    }

    public void AddDamage(float amount, ArmourPiercingIdent piercing)
    {
        if (!AlreadyExploded)
        {
            Explode();
        }
    }

    public void OnBulletCollision(Collision collision)
    {
        if (!AlreadyExploded)
            Explode();
    }
}
