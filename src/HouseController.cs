/*
 * A destructible building whose parts start frozen and are released on impact. At start,
 * non-kinematic rigidbodies are made kinematic, solid colliders are disabled and joints are
 * disconnected. Smash-layer triggers crash it once with slower deformation. Explode-layer triggers
 * explode it (deformation, burn-colour tween, particle) and crash it with joint removal and an
 * outward push, and a later explode-layer hit swaps the fire particle for smoke. Damage, bullet
 * hits and explosive calls explode it, and only the explosive calls crash it too. Flags keep each
 * stage to one run, and released parts move to the EnvironmentLight layer ten seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class HouseController : MonoBehaviour, IDamageable, IBulletCollisionListener, IExplosive {
    /// <summary>
    /// Original connected body of each joint, kept so the joints can be relinked when the parts are
    /// released.
    /// </summary>
    private Dictionary<Joint, Rigidbody> JointConnectedBodies;
    /// <summary>
    /// Only rigidbodies that were non-kinematic before StartParts ran; these are frozen at start
    /// and freed on release.
    /// </summary>
    private Rigidbody[] Rigidbodies;
    private Collider[] Colliders;
    public Collider TriggerCollider;
    private bool AlreadyExploded;
    private bool PartsEnabled;
    private WreckMeshDeformation[] MeshDeformations;
    private MeshDeformer[] MeshDeformers;
    private bool DeformationAlreadySet;
    private Renderer[] Renderers;
    public Material BurnMaterial;

    public ParticleTag[] ParticleTags;
    private ParticleTag? _ParticleTag;

    public int ParticleSize;
    /// <summary>
    /// CrashAgain checks whether this handle is Empty before it replaces the explosion particle
    /// with smoke.
    /// </summary>
    private ParticleHandle ParticleHandle;

    private bool AlreadyCrashed;
    public LayerMask SmashLayerMask;
    public LayerMask ExplodeLayerMask;

    private float PartsChangeLayerDelay = 10f;

    public float MeshDeformationDuration = 2f;
    public float BurnDuration = 2f;

    public float ExplosionForce = 10000f;
    public float ExplosionRadius = 10f;
    
    /// <summary>
    /// Runs PartsChangeLayerDelay seconds after release and moves every released part to the
    /// EnvironmentLight layer.
    /// </summary>
    private IEnumerator SetPartsEnabledDelay() {
        yield return new WaitForSeconds(PartsChangeLayerDelay);

        int layer = LayerMask.NameToLayer("EnvironmentLight");
        for (int i = 0; i < Rigidbodies.Length; i++) {
            Rigidbody grb = Rigidbodies[i];
            GameObject go = grb.gameObject;

            go.layer = layer;
        }
    }

    /// <summary>
    /// Runs once. It makes the stored rigidbodies dynamic, enables the stored colliders and
    /// reconnects the joints to their saved bodies, skipping joints that are already destroyed.
    /// </summary>
    private void SetPartsEnabled() {
        if (PartsEnabled) return;

        PartsEnabled = true;

        for (int i = 0; i < Rigidbodies.Length; i++) {
            Rigidbody grb = Rigidbodies[i];
            grb.isKinematic = false;
        }
        for (int i = 0; i < Colliders.Length; i++) {
            Collider col = Colliders[i];
            col.enabled = true;
        }

        foreach (KeyValuePair<Joint, Rigidbody> kvp in JointConnectedBodies) {
            if (kvp.Key == null) continue;

            kvp.Key.connectedBody = kvp.Value;
        }

        StartCoroutine(SetPartsEnabledDelay());
    }

    /// <summary>
    /// The tween reads its start value from the first deformation only and writes the same amount
    /// to all of them, so they deform in step up to 1.
    /// </summary>
    private float TweenDeformationGetter() {
        if (MeshDeformations.Length > 0) {
            return MeshDeformations[0].DeformationAmount;
        } else {
            return 0f;
        }
    }

    private void TweenDeformationSetter(float amount) {
        for (int i = 0; i < MeshDeformations.Length; i++) {
            WreckMeshDeformation wreckMeshDeformation = MeshDeformations[i];

            wreckMeshDeformation._DeformationAmount = amount;
        }
    }

    /// <summary>
    /// Runs once. It enables each mesh deformer and calls SwitchRenderer, then tweens the
    /// deformation amount to 1 over the given duration.
    /// </summary>
    private void SetDeformation(float duration) {
        if (DeformationAlreadySet) return;
        DeformationAlreadySet = true;

        for (int i = 0; i < MeshDeformers.Length; i++) {
            MeshDeformer meshDeformer = MeshDeformers[i];

            meshDeformer.enabled = true;
            meshDeformer.SwitchRenderer();
        }

        DG.Tweening.DOTween.To(TweenDeformationGetter, TweenDeformationSetter, 1f, duration);
    }

    private void SetColorChange() {
        if (Renderers == null)
            Renderers = gameObject.GetComponentsInChildren<Renderer>();

        if (Renderers.Length > 0) {
            Color newColor = BurnMaterial.GetColor("_Color");
            Color newEmission = BurnMaterial.GetColor("_EmissionColor");
            float newGlossiness = BurnMaterial.GetFloat("_Glossiness");
            float newMetallic = BurnMaterial.GetFloat("_Metallic");

            for (int j = 0; j < Renderers.Length; j++) {
                Renderer rend = Renderers[j];

                // Tweens rend.materials, which in Unity gives each renderer its own material
                // instances, so the burn does not change shared material assets.
                for (int i = 0; i < rend.sharedMaterials.Length; i++) {
                    Material material = rend.materials[i];

                    material.DOColor(newColor, BurnDuration);
                    material.DOColor(newEmission, "_EmissionColor", BurnDuration);
                    material.DOFloat(newGlossiness, "_Glossiness", BurnDuration);
                    material.DOFloat(newMetallic, "_Metallic", BurnDuration);
                }
            }
        }
    }

    /// <summary>
    /// Deforms over twice the normal duration and leaves the joints in place, unlike Crash.
    /// </summary>
    private void SmashCrash() {
        AlreadyCrashed = true;
        SetPartsEnabled();
        SetDeformation(this.MeshDeformationDuration*2);
    }

    private void Explode() {
        AlreadyExploded = true;
        SetDeformation(this.MeshDeformationDuration);
        SetColorChange();

        if (_ParticleTag != null) {
            Quaternion rotation = Quaternion.Euler(0f, Random.Range(-180f, 180f), 0f);
            this.ParticleHandle = ParticleManager.Instance.InstantiateParticle((ParticleTag)_ParticleTag, ParticleSize, transform.position, rotation);
        }
    }

    /// <summary>
    /// Waits one physics step before pushing, so the bodies released in the same call are already
    /// dynamic.
    /// </summary>
    private IEnumerator CrashForceAfterDelay() {
        yield return new WaitForFixedUpdate();

        for (int i = 0; i < Rigidbodies.Length; i++) {
            Rigidbodies[i].AddExplosionForce(ExplosionForce, transform.position, ExplosionRadius);
        }
    }

    private void Crash() {
        AlreadyCrashed = true;
        SetDeformation(this.MeshDeformationDuration);
        SetPartsEnabled();

        // SetPartsEnabled has just reconnected the joints, and this loop destroys them, so the
        // parts separate under the push that follows.
        foreach (KeyValuePair<Joint, Rigidbody> kvp in JointConnectedBodies) {
            Joint joint = kvp.Key;
            if (joint != null) Destroy(joint);
        }
        StartCoroutine(CrashForceAfterDelay());
    }

    private void CrashAgain() {
        // Disabling the trigger stops further trigger contacts; if an explosion particle exists it
        // is deleted and smoke is spawned in its place.
        TriggerCollider.enabled = false;

        if (!this.ParticleHandle.Empty) {
            ParticleManager.Instance.DeleteParticle(this.ParticleHandle, false);

            Quaternion rotation = Quaternion.Euler(0f, Random.Range(-180f, 180f), 0f);
            ParticleManager.Instance.InstantiateParticle(ParticleTag.BuildingSmoke, ParticleSize, transform.position, rotation);
        }
    }

    public IDamageable ParentDamageable {
        get { return null; }
    }

    public bool IsExploded { get { return AlreadyExploded; } }

    void OnTriggerEnter(Collider other) {
        GameObject go = other.gameObject;

        // Tests bit go.layer of the mask, so layer 9 checks mask value & 512.
        if (!AlreadyCrashed && (SmashLayerMask.value & (1 << go.layer)) != 0) {
            SmashCrash();
        }

        // One contact can both explode and crash the building; if it has already crashed, for
        // example after a smash, CrashAgain runs instead.
        if ((ExplodeLayerMask.value & (1 << go.layer)) != 0) {
            if (!AlreadyExploded) {
                Explode();
            }
            if (!AlreadyCrashed) {
                Crash();
            } else {
                CrashAgain();
            }
        }
    }

    /// <summary>
    /// Any amount, even zero, explodes the building, but damage alone never crashes it.
    /// </summary>
    public void AddDamage(float amount, ArmourPiercingIdent piercing) {
        if (!AlreadyExploded) {
            Explode();
        }
    }

    public void OnBulletCollision(Collision collision) {
        if (!AlreadyExploded) {
            Explode();
        }
    }

    private void StartParts() {
        JointConnectedBodies = new Dictionary<Joint, Rigidbody>();

        // Each joint's body is stored and then detached, so the structure stays loose until
        // release.
        Joint[] joints = gameObject.GetComponentsInChildren<Joint>();
        foreach (Joint joint in joints) {
            JointConnectedBodies[joint] = joint.connectedBody;
            joint.connectedBody = null;
        }

        List<Rigidbody> kinematicRigidbodies = new List<Rigidbody>();
        List<Rigidbody> rigidbodies = new List<Rigidbody>();
        gameObject.GetComponentsInChildren<Rigidbody>(rigidbodies);
        // Rigidbodies that were already kinematic are dropped from the list and never made
        // dynamic; the others are frozen now.
        for (int i = 0; i < rigidbodies.Count; i++) {
            Rigidbody rigidbody = rigidbodies[i];
            if (rigidbody.isKinematic) {
                kinematicRigidbodies.Add(rigidbody);
            } else {
                rigidbody.isKinematic = true;
            }
        }
        for (int i = 0; i < kinematicRigidbodies.Count; i++) {
            Rigidbody kinematicRigidbody = kinematicRigidbodies[i];
            rigidbodies.Remove(kinematicRigidbody);
        }
        Rigidbodies = rigidbodies.ToArray();

        List<Collider> colliders = new List<Collider>();
        gameObject.GetComponentsInChildren<Collider>(colliders);
        List<Collider> triggerColliders = new List<Collider>();
        // Triggers stay enabled and out of the list, so OnTriggerEnter still fires while the solid
        // colliders are off.
        for (int i = 0; i < colliders.Count; i++) {
            Collider collider = colliders[i];
            if (collider.isTrigger) {
                triggerColliders.Add(collider);
            } else {
                collider.enabled = false;
            }
        }
        for (int i = 0; i < triggerColliders.Count; i++) {
            Collider triggerCollider = triggerColliders[i];
            colliders.Remove(triggerCollider);
        }
        Colliders = colliders.ToArray();
    }

    private void Awake() {
        StartParts();
        MeshDeformers = gameObject.GetComponentsInChildren<MeshDeformer>();
        MeshDeformations = gameObject.GetComponentsInChildren<WreckMeshDeformation>();
    }

    private void Start() {
        _ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }

    void IExplosive.Explode() {
        if (!AlreadyExploded) {
            Explode();
        }
        if (!AlreadyCrashed) {
            Crash();
        }
    }
    /// <summary>
    /// Same path as IExplosive.Explode: explode and crash unless each has already happened.
    /// </summary>
    public void Explode(Vector3 position) {
        if (!AlreadyExploded) {
            Explode();
        }
        if (!AlreadyCrashed) {
            Crash();
        }
    }
}
