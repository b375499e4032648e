/*
 * A radial area weapon. Fire, when reload is full and ammo allows, resets the reload and starts
 * DoFire. DoFire collects unit colliders within the striking distance and environment colliders
 * within a fixed 80 units of the force anchor, sorts both by distance, and damages them in a wave
 * spread over WaveDuration, nearest first. Damage falls linearly from full inside
 * FullDamageDistance to zero at StrikingDistance. Reload advances in Update or FixedUpdate
 * depending on the game-speed mode. Awake runs ComponentReference.Init, which fills the death,
 * listener and ammo references the other members read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForceFieldFireController : MonoBehaviour, IFireController, IAimController, IWeaponInfo {
    /// <summary>
    /// Indexed by ReloadLevel, so this array and ReloadTimes need at least MaxReloadLevel+1
    /// entries.
    /// </summary>
    public float[] StrikingDistances;
    public float ForceAmount = 20000f;
    public float ForceDuration = 1f;
    public float DamageAmount = 80f;
    public Vector3 ForceAnchor;
    public ArmourPiercingIdent Piercing = ArmourPiercingIdent.STANDARD;

    public float[] ReloadTimes;
    public float Reload;
    public int ReloadLevel;
    public float ReloadSince = -1;

    public bool HideInfo { get { return false; } }
    public float StrikingDistance { get { return StrikingDistances[ReloadLevel]; } }
    public float BlindSpotDistance { get { return 0f; } }
    public float ReloadTime { get { return ReloadTimes[ReloadLevel]; } }
    public float ReloadProgress { get { return Reload; } }
    public int MaxReloadLevel { get { return ReloadTimes.Length-1; } }
    /// <summary>
    /// Clamped against the ReloadTimes length: with three reload times a request of 5 becomes level
    /// 2. Dead units ignore the change.
    /// </summary>
    public void SetReloadLevel(int level) {
        if (DeathController.IsDead) return;

        ReloadLevel = Mathf.Clamp(level, 0, MaxReloadLevel);
    }

    [ComponentReference]
    private IDeathController DeathController;
    [ComponentReferenceList]
    private IFireListener[] FireListeners;
    [ComponentReference]
    private IAmmoController AmmoController;
    public LayerMask UnitLayerMask;
    public LayerMask EnvironmentLayerMask;
    public float FullDamageDistance = 20f;

    /// <summary>
    /// In super-speed mode the reload is driven from FixedUpdate with fixedDeltaTime, otherwise
    /// from Update with deltaTime, so only one of the two callbacks advances it.
    /// </summary>
    private bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
    private float TimeDelta { get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }

    [ComponentReference]
    private Collider Collider;

    /// <summary>
    /// Number of steps the wave is split into; each step waits WaveDuration/Parts, about 0.013 s
    /// with the defaults.
    /// </summary>
    private int Parts = 30;
    public float WaveDuration = 0.4f;

    /// <summary>
    /// Orders colliders nearest first by the distance from the firing transform to the collider's
    /// object, so the wave reaches close targets before far ones.
    /// </summary>
    private class ColliderComparer : IComparer<Collider> {
        public Transform Transform;
        public int Compare(Collider x, Collider y) {
            float xDistance = Vector3.Distance(Transform.position, x.gameObject.transform.position);
            float yDistance = Vector3.Distance(Transform.position, y.gameObject.transform.position);

            return xDistance < yDistance ? -1 : xDistance > yDistance ? 1 : 0;
        }
    }

    private IEnumerator DoFire() {
        Vector3 forceAnchor = transform.TransformPoint(ForceAnchor);

        // The unit query ignores triggers but the environment query includes them, and the
        // environment radius stays 80 whatever the reload level.
        Collider[] unitColliders = Physics.OverlapSphere(forceAnchor, StrikingDistance, UnitLayerMask, QueryTriggerInteraction.Ignore);
        Collider[] environmentColliders = Physics.OverlapSphere(forceAnchor, 80f, EnvironmentLayerMask, QueryTriggerInteraction.Collide);

        HashSet<IDamageable> alreadyDamaged = new HashSet<IDamageable>();

        // Listeners hear of the shot once, with no target, before any damage is applied.
        for (int i = 0; i < FireListeners.Length; i++) {
            IFireListener fireListener = FireListeners[i];

            fireListener.OnFire(null);
        }

        ColliderComparer comparer = new ColliderComparer();
        comparer.Transform = transform;
        System.Array.Sort(unitColliders, comparer);
        System.Array.Sort(environmentColliders, comparer);

        int unitIndex = 0;
        int enviroIndex = 0;
        // Step i handles colliders up to index i*Length/Parts with integer division, so the last
        // step reaches Length and every collider is visited once; 45 colliders over 30 steps give
        // 1, 3, 4, 6 and so on up to 45.
        for (int i = 1; i <= Parts; i++) {
            int newUnitIndex = i*unitColliders.Length/Parts;
            while (unitIndex < newUnitIndex) {
                Collider collider = unitColliders[unitIndex];

                // A collider destroyed while the coroutine waits compares equal to null in Unity
                // and is skipped.
                if (collider == null) { unitIndex++; continue; }

                GameObject gameObject = collider.gameObject;

                // Colliders in the firing unit's own hierarchy are excluded.
                if (gameObject == null || gameObject.transform.root.gameObject == transform.root.gameObject) { unitIndex++; continue; }

                IDamageable[] damageables = gameObject.GetComponents<IDamageable>();

                foreach (IDamageable damageable in damageables) {
                    IDamageable baseDamageable = damageable;

                    // Damage goes to the top of the ParentDamageable chain, and the set makes each
                    // top-level damageable count once per shot even when several of its colliders
                    // are in range.
                    while (baseDamageable.ParentDamageable != null)
                        baseDamageable = baseDamageable.ParentDamageable;

                    if (alreadyDamaged.Contains(baseDamageable)) continue;
                    alreadyDamaged.Add(baseDamageable);

                    float distance = Vector3.Distance(transform.position, gameObject.transform.position);

                    // With StrikingDistance 100 and FullDamageDistance 20, a target 60 away gives
                    // (60-20)/80 = 0.5, so half of DamageAmount. Targets at 20 or closer take full
                    // damage and targets at 100 or beyond take none. The distance is measured from
                    // the unit's position, not the force anchor.
                    float damagePercent = (distance - FullDamageDistance)/(StrikingDistance - FullDamageDistance);
                    damagePercent = 1f - Mathf.Clamp(damagePercent, 0f, 1f);

                    GameObject rootGameObject = gameObject.transform.root.gameObject;
                    IUnitClass unitClass = rootGameObject.GetComponent<IUnitClass>();
                    // SpecialWeapon units take no damage, though their damageable is already in
                    // the set.
                    if (unitClass.UnitType == UnitType.SpecialWeapon) continue;

                    baseDamageable.AddDamage(DamageAmount*damagePercent, Piercing);
                }
                unitIndex++;
            }

            int newEnviroIndex = i*environmentColliders.Length/Parts;
            // Environment objects use only the damageable on the collider's own object, with no
            // parent walk and no per-shot set.
            while (enviroIndex < newEnviroIndex) {
                Collider collider = environmentColliders[enviroIndex];

                if (collider == null) { enviroIndex++; continue; }

                GameObject gameObject = collider.gameObject;
                IDamageable damageable = gameObject.GetComponent<IDamageable>();

                if (damageable != null) {
                    float distance = Vector3.Distance(transform.position, gameObject.transform.position);

                    float damagePercent = (distance - FullDamageDistance)/(StrikingDistance - FullDamageDistance);
                    damagePercent = 1f - Mathf.Clamp(damagePercent, 0f, 1f);

                    damageable.AddDamage(DamageAmount*damagePercent, Piercing);
                }
                enviroIndex++;
            }

            yield return new WaitForSeconds(WaveDuration/Parts);
        }
    }

    public void Fire() {
        // Ammo is used only when the weapon is ready and alive, and a missing ammo controller
        // makes firing free. Reload restarts at 0 at once while the wave keeps running in its
        // coroutine.
        if (!IsReady || IsDead) return;

        IAmmoController ammoController = AmmoController;

        if (ammoController == null || ammoController.UseAmmo()) {
            Reload = 0f;
            StartCoroutine(DoFire());
        }
    }

    private bool IsDead { get { return DeathController.IsDead; } }

    private void UpdateReload() {
        if (!CanReload) return;

        // Each tick adds TimeDelta/ReloadTime, so a 2 s reload at 0.02 s ticks adds 0.01. Reload
        // snaps to 1 once it reaches 0.99, the same threshold IsReady uses.
        if (Reload < 0.99f) {
            Reload = Mathf.Max(Reload, Reload + (TimeDelta / ReloadTime));
        } else {
            Reload = 1f;
        }
    }

    /// <summary>
    /// Without ammo, reload stays where it is.
    /// </summary>
    private bool CanReload { get { return AmmoController == null || AmmoController.HasAmmo; } }
    public bool IsReady { get { return Reload >= 0.99f; } }

    public int? AmmoCapacity { get { return null; } }
    public bool AmmoResupply { get { return true; } }

    public float? StrikingRange { get { return null; } }

    float IWeaponInfo.DamageAmount { get { return DamageAmount; } }

    public float? DamageRange {
        get { return StrikingDistance; }
    }

    public float? FireRPM  {
        // Uses the base reload time, floored at one physics step: a 2 s reload gives 30 shots per
        // minute.
        get { return 60f / Mathf.Max(ReloadTimes[0], Time.fixedDeltaTime); }
    }

    public float? HorizontalTurnSpeed { get { return null; } }
    public float? VerticalTurnSpeed { get { return null; } }

    public bool IsFiring {
        get {
            return false;
        }
    }

    public ArmourPiercingIdent? ArmourPiercing_ { get { return Piercing; } }
    public float? BurstInterval { get { return null; } }
    public int? BurstLength { get { return null; } }

    private void DoUpdate() {
        if (IsDead) return;

        UpdateReload();
    }

    private void FixedUpdate() { if (UseFixedUpdate) DoUpdate(); }
    private void Update() { if (!UseFixedUpdate) DoUpdate(); }

    private void Awake() {
        ComponentReference.Init(this);
    }

    private void Start() {
        Reload = 0f;
    }

    /// <summary>
    /// Only a range check from the force anchor; there is no line-of-sight test.
    /// </summary>
    public bool IsTargetVisible(Vector3 target) {
        Vector3 forceAnchor = transform.TransformPoint(ForceAnchor);
        float distance = Vector3.Distance(target, forceAnchor);

        return distance <= StrikingDistance;
    }
    public bool IsTargetVisible(GameObject target) { return IsTargetVisible(target.transform.position); }
    
    public void CeaseFire() {
    }
}
