/*
 * Runs an artillery truck's AI. Each tick first refreshes the enemy list at most every
 * DetectionFrequency seconds. UpdateBehaviourMode then moves between AtEase, Engaged and Panic and
 * picks or swaps Target by enemy cluster density. UpdateBehaviour finally gives orders to the hull
 * and cannon steering controllers. Enemies, Target, TargetEnemyDensity, BehaviourMode and
 * PanicUntil are shared by these steps. Burning, reported through IFlammableListener, triggers a
 * timed full-speed reverse.
 */
using UnityEngine;
using System.Linq;

public class LegacyArtilleryTruckIntelligence : MonoBehaviour, IUnitIntelligence, IFlammableListener {
    private bool UseFixedUpdate {
        // Update and FixedUpdate test this flag with opposite conditions, so only one of them runs
        // the logic at a time.
        get { return GameSpeedManager.Instance.SuperSpeed; }
    }

    public BehaviourMode BehaviourMode = BehaviourMode.AtEase;
    public GameObject[] Enemies;
    public float AwarenessDistance = 1000f;
    public float AwarenessInverseFalloff = 1.2f;
    public float OuterAwarenessDistance {
        get {
            // Falloff below 1 is clamped; the defaults give 1000 * 1.2 = 1200.
            return AwarenessDistance * Mathf.Max(1f, AwarenessInverseFalloff);
        }
    }
    public float LastDetection = -1f;
    public float DetectionFrequency = 0.5f;
    public GameObject Target;
    public float TargetEnemyDensity;
    public float StrikingDistance {
        get {
            return CannonAimController.StrikingDistance;
        }
    }
    public float StrikingDistanceInverseFalloff = 1.2f;
    public float OuterStrikingDistance {
        get {
            // StrikingDistance comes from the aim controller, so a range of 30 gives 36.
            return StrikingDistance * Mathf.Max(1f, StrikingDistanceInverseFalloff);
        }
    }
    public float MaxStrikingSpeed = 10f;
    public float VelocityPredicion = 4f;
    public float FollowInverseFalloff = 1.2f;
    public float SafeFireDistance = 20f;
    public Vector3 LastTargetPosition;
    public int NearEnemyCount = 3;
    public int ClusterSampleSize = 10;
    public float ClusterDistance = 20f;
    public float MaxDensityDivergence = 0.4f;
    public float LastRetestDensity = -1f;
    public float RetestDensityInterval = 1f;
    public float PanicDuration = 8f;
    public float PanicUntil = -1f;

    [ComponentReference]
    private ICannonSteeringController CannonSteeringController;

    [ComponentReference]
    private ICannonAimController CannonAimController;

    [ComponentReference]
    private ICannonFireController CannonFireController;

    [ComponentReference]
    private ISteeringController SteeringController;

    [ComponentReference]
    private IAmmoController AmmoController;

    [ComponentReference]
    private IRespawnBase RespawnBase;

    [ComponentReference]
    private IVehicleController VehicleController;

    private Vector3 OriginalForward;
    private Vector3 OriginalPosition;
    public bool IsFiredAt = false;

    private bool EnemyPreference(GameObject g, GameObject h) {
        return false;
    }

    private void DetectEnemies() {
        TargetManager im = TargetManager.Instance;
        // The array is a snapshot that lasts until the next detection, holding only valid enemies
        // within AwarenessDistance of this truck.
        Enemies = im.ValidTargets.Where(g => IsValidTarget(g) && Vector3.Distance(g.transform.position, gameObject.transform.position) <= AwarenessDistance).ToArray();
        LastDetection = Time.time;
    }

    private void UpdateDetection() {
        if (Time.time - LastDetection > DetectionFrequency) {
            DetectEnemies();
        }
    }

    private bool IsValidTarget(GameObject target) {
        if (target == null) {
            return false;
        }
        ITeamAssignment ta = target.GetComponent<ITeamAssignment>();
        IDeathController dc = target.GetComponent<IDeathController>();
        IUnitClass uc = target.GetComponent<IUnitClass>();
        // An IUnitClass is required. Type None, HeavyLandMine, TrackedMine and Air mobility are
        // rejected. A missing team assignment counts as an enemy, and a missing death controller
        // counts as alive.
        return
            (ta == null || ta.IsEnemy(gameObject)) &&
            (dc == null || !dc.IsDead) &&
            (uc != null && uc.UnitType != UnitType.None && uc.UnitType != UnitType.HeavyLandMine && uc.UnitType != UnitType.TrackedMine) &&
            (uc != null && uc.MobilityType != MobilityType.Air);
    }

    private void UpdateCannonFireAtTarget(GameObject target) {
        IVehicleController vc = VehicleController;
        ICannonSteeringController ccc = CannonSteeringController;

        Vector3 pos = target.transform.position;
        IVehicleController m = null;
        m = target.GetComponent<IVehicleController>();
        if (m != null) {
            // Leads the target by VelocityPredicion seconds of its velocity, so a target moving at
            // (5,0,0) is aimed 20 units ahead with the default of 4.
            pos += m.Velocity * VelocityPredicion;
        }
        ccc.SetTargetPosition(pos);

        Vector3 respawnPos = RespawnBase.RespawnPosition;
        // Fires only when the cannon steering reports the lead point visible and the truck's speed
        // magnitude is at most MaxStrikingSpeed.
        if (ccc.IsTargetVisible(pos) && Mathf.Abs(vc.Speed) <= MaxStrikingSpeed) {
            // Holds fire within 0.8 * SafeFireDistance, 16 with the defaults, of a living base's
            // respawn point.
            if (RespawnBase.BaseAlive && Vector3.Distance(respawnPos, vc.Position) < SafeFireDistance * 0.8f) {
                ccc.SetFireMode(FireMode.HoldFire);
            } else {
                ccc.SetFireMode(FireMode.SingleFire);
            }
        } else {
            ccc.SetFireMode(FireMode.HoldFire);
        }
    }

    private void UpdateCannonIdle() {
        ICannonSteeringController ccc = CannonSteeringController;
        ccc.SetFireMode(FireMode.HoldFire);
        ccc.SetConstantTurn(0f);
    }

    private void UpdateNoFollow() {
        ISteeringController sc = SteeringController;
        // Drives toward a point 500 units along the facing recorded in Start, so an idle truck
        // keeps its original course.
        Vector3 pos = OriginalPosition + OriginalForward * 500f;
        sc.SetTargetPosition(pos);
    }

    private float GetOuterFollowDistance(float distance) {
        return distance * Mathf.Max(1f, FollowInverseFalloff);
    }

    private void UpdateFollowTarget(GameObject target, float followDistance) {
        ICannonAimController cac = CannonAimController;
        ISteeringController sc = SteeringController;

        Vector3 pos = gameObject.transform.position;
        Vector3 targetPos = target.transform.position;
        IVehicleController m = target.GetComponent<IVehicleController>();
        if (m != null) {
            targetPos += m.Velocity * VelocityPredicion;
        }
        Vector3 respawnPos = RespawnBase.RespawnPosition;
        float targetDistance = Vector3.Distance(targetPos, pos);
        // When the target is too close, the truck backs off to a point on the line from the target
        // through itself. That point lies StrikingDistance * FollowInverseFalloff from the target,
        // which is 36 for a range of 30.
        if (targetDistance < cac.BlindSpotDistance * StrikingDistanceInverseFalloff) {
            Vector3 dir = (pos - targetPos).normalized;
            Vector3 backOffPoint = targetPos + dir * cac.StrikingDistance * FollowInverseFalloff;
            // Destination points are kept at least 12 units from the respawn position.
            if (Vector3.Distance(respawnPos, backOffPoint) < 12) {
                // This pushes the point outward along the same line, as the else branch does.
                backOffPoint = respawnPos + (backOffPoint - respawnPos).normalized * 12;
            }
            sc.SetTargetPosition(backOffPoint);
        } else
            if (targetDistance < GetOuterFollowDistance(followDistance) && !sc.UseTargetPosition || targetDistance < followDistance) {
                if (Vector3.Distance(respawnPos, pos) < SafeFireDistance) {
                    // Moves out to the SafeFireDistance ring on the truck's side, 20 by default.
                    // That ring lies beyond the 16-unit zone where firing is held.
                    sc.SetTargetPosition(respawnPos + (pos - respawnPos).normalized * SafeFireDistance);
                } else {
                    // Otherwise the truck stops without turning, and LastTargetPosition is zeroed.
                    LastTargetPosition = new Vector3(0f, 0f, 0f);
                    sc.SetTargetSpeed(0);
                    sc.SetConstantTurn(0f);
                }
            } else {
                Vector3 dir = (pos - targetPos).normalized;
                // Aims for 95% of followDistance, 23.75 for 25, so the truck arrives inside the
                // stop band rather than on its edge.
                Vector3 approachPoint = targetPos + dir * followDistance * 0.95f;
                if (Vector3.Distance(respawnPos, approachPoint) < 12) {
                    approachPoint = respawnPos + (approachPoint - respawnPos).normalized * 12;
                }
                sc.SetTargetPosition(approachPoint);
            }
    }

    private void UpdateAtEase() {
        UpdateCannonIdle();
        UpdateNoFollow();
    }

    private void UpdateReturnForResupply() {
        ISteeringController sc = SteeringController;
        IRespawnBase rc = RespawnBase;
        // While resupplying, the truck waits in place. Otherwise it drives to a living base with
        // the cannon centred forward and level, or stops if the base is gone.
        if (AmmoController.IsResupplying) {
            sc.SetTargetSpeed(0.0f);
            sc.SetConstantTurn(0.0f);
        } else
            if (rc.BaseAlive) {
                Vector3 respawnPosition = RespawnBase.RespawnPosition;
                sc.SetTargetPosition(respawnPosition);
                ICannonSteeringController ccc = CannonSteeringController;
                ccc.SetLocalTargetDirection(new Vector3(0, 0, 1));
                ccc.SetTargetVerticalAngle(0);
            } else {
                sc.SetTargetSpeed(0);
                sc.SetConstantTurn(0f);
            }
    }

    private void UpdateEngaged() {
        // Returns for resupply only when out of ammo and no firing is in progress.
        if (!AmmoController.HasAmmo && !CannonFireController.IsFiring) {
            UpdateReturnForResupply();
        } else {
            if (Target == null) {
                BehaviourMode = BehaviourMode.Engaged;
                Target = SelectNewTarget(out TargetEnemyDensity);
            }
            if (Target != null) {
                ICannonAimController cac = CannonAimController;
                UpdateCannonFireAtTarget(Target);
                // followDistance is 30 / 1.2 = 25 with the defaults, which is inside the striking
                // range.
                UpdateFollowTarget(Target, cac.StrikingDistance / StrikingDistanceInverseFalloff);
            } else {
                UpdateCannonIdle();
            }
        }
    }

    private void UpdatePanic() {
        // Reverses at full MaxSpeed without turning.
        SteeringController.SetTargetSpeed(-VehicleController.MaxSpeed);
        SteeringController.SetConstantTurn(0f);
    }

    private void UpdateBehaviour() {
        if (BehaviourMode == BehaviourMode.Panic) {
            UpdatePanic();
        } else if (BehaviourMode == BehaviourMode.AtEase) {
            UpdateAtEase();
        } else if (BehaviourMode == BehaviourMode.Engaged) {
            UpdateEngaged();
        }
    }

    public float GetClusterDensity(Vector3 position) {
        float sum = 0f;
        foreach (GameObject g in Enemies) {
            float dist = Vector3.Distance(position, g.transform.position);
            if (dist < ClusterDistance) {
                // Enemies within 0.01 of the position, including the sampled enemy itself, add 1;
                // others within ClusterDistance add 1/ClusterDistance.
                if (dist < 0.01f) {
                    sum += 1.0f;
                } else {
                    sum += 1.0f / ClusterDistance;
                }
            }
        }
        float outerDist = Vector3.Distance(transform.position, position);
        // Dividing by distance to the power 2.5 favours near clusters. For example, an enemy 100
        // away with two neighbours inside 20 scores (1 + 2/20) / 100^2.5 = 1.1e-5.
        return sum / Mathf.Pow(outerDist, 2.5f);
    }

    public GameObject SelectNewTarget(out float density) {
        var rnd = new System.Random();
        // Shuffles Enemies with random keys and scores only up to ClusterSampleSize of them.
        var x = Enemies.OrderBy(x_ => rnd.Next()).Take(ClusterSampleSize);
        float bestUtility = -1;
        float bestUtilityDensity = -1;
        GameObject ret = null;
        foreach (GameObject y in x) {
            float d = GetClusterDensity(y.transform.position);
            float f = Random.Range(0.8f, 1.1f);
            // Density times a random factor between 0.8 and 1.1 varies the pick among similar
            // clusters. Any non-negative score beats the starting -1. The out value is the
            // unscaled density; with no enemies the result is null and -1.
            if (d * f > bestUtility) {
                bestUtility = d * f;
                bestUtilityDensity = d;
                ret = y;
            }
        }
        density = bestUtilityDensity;
        return ret;
    }

    private void UpdateBehaviourMode() {
        // Expiry is checked before IsFiredAt, so a burning truck re-enters panic in the same tick.
        // Panic therefore lasts PanicDuration past extinguishing.
        if (BehaviourMode == BehaviourMode.Panic && Time.time > PanicUntil) {
            PanicUntil = -1f;
            BehaviourMode = BehaviourMode.Engaged;
        }
        if (IsFiredAt) {
            PanicUntil = Time.time + PanicDuration;
            BehaviourMode = BehaviourMode.Panic;
        }
        if (Target != null && !IsValidTarget(Target)) {
            Target = null;
        }
        // A new sample replaces the target only when its density beats the current one by more
        // than MaxDensityDivergence. For example, 1.5e-5 against 1e-5 gives 1.5 > 1.4. Panic is
        // never overridden here.
        if (Target != null && Time.time - LastRetestDensity >= RetestDensityInterval) {
            LastRetestDensity = Time.time;
            float den;
            GameObject g = SelectNewTarget(out den);
            if (den / TargetEnemyDensity > 1 + MaxDensityDivergence) {
                if (BehaviourMode != BehaviourMode.Panic) {
                    BehaviourMode = BehaviourMode.Engaged;
                }
                Target = g;
                TargetEnemyDensity = den;
            }
        }
        // An enemy in view gives the truck a target and moves an AtEase truck to Engaged.
        if (Target == null && Enemies.Length > 0) {
            if (BehaviourMode != BehaviourMode.Panic) {
                BehaviourMode = BehaviourMode.Engaged;
            }
            Target = SelectNewTarget(out TargetEnemyDensity);
        }
    }

    private void DoUpdate() {
        UpdateDetection();
        UpdateBehaviourMode();
        UpdateBehaviour();
    }

    private void FixedUpdate() {
        if (UseFixedUpdate) {
            DoUpdate();
        }
    }

    private void Update() {
        // An extension with TakeOver set skips this frame's logic; FixedUpdate does not check
        // extensions.
        var ext = gameObject.GetComponents<IIntelligenceExtension>();
        foreach (var e in ext) {
            if (e.TakeOver) {
                return;
            }
        }
        if (!UseFixedUpdate) {
            DoUpdate();
        }
    }

    private void Start() {
        // Backdating LastDetection makes the first scan fall within DetectionFrequency at a random
        // point, spreading trucks that start together.
        LastDetection = Time.time - Random.Range(0f, DetectionFrequency);
        OriginalForward = transform.forward;
        OriginalPosition = transform.position;
    }

    private void Awake() {
        // The [ComponentReference] fields are assigned nowhere else in this class, yet every
        // update step reads them.
        ComponentReference.Init(this);
    }

    void IFlammableListener.OnIgnition() {
        // Ignition sets the flag that UpdateBehaviourMode turns into panic each tick;
        // extinguishing clears it.
        IsFiredAt = true;
    }

    void IFlammableListener.OnExtinghished() {
        IsFiredAt = false;
    }
}
