/*
 * Drives a self-propelled mine that scans for nearby ground units which count as enemies or have
 * no team. It picks a roughly nearest target, steers at a point ahead of it and detonates once
 * within ExplodeDistance. Each tick DoUpdate first refreshes the shared Enemies array, then
 * validates or replaces Target, then runs the behaviour for the current BehaviourMode. In AtEase
 * the mine drives along its starting heading, and in Engaged with no target it heads for the
 * respawn base. The game's SuperSpeed flag decides whether this work runs in Update or
 * FixedUpdate.
 */
using System;
using System.Linq;

using UnityEngine;

public class LegacyTrackedMineIntelligence : MonoBehaviour, IUnitIntelligence
{
    public BehaviourMode BehaviourMode;

    public float AwarenessDistance = 1000;
    public float AwarenessInverseFalloff = 1.2f;

    /// <summary>
    /// Time of the last scan. Start backdates it by a random part of DetectionFrequency, which
    /// staggers the rescans of mines started on the same frame.
    /// </summary>
    public float LastDetection = -1;
    public float DetectionFrequency = 0.5f;

    /// <summary>
    /// Holds up to six candidates from the last scan, sorted by jittered distance. SelectNewTarget
    /// treats index 0 as the preferred target and may replace the array with a filtered copy.
    /// </summary>
    public GameObject[] Enemies;
    public GameObject Target;

    public float TargetEnemyDistance;


    public float FollowInverseFalloff = 1.2f;
    public float ExplodeDistance = 5;
    public float LastEnemyDensityTest = -1;
    public float EnemyDensityTestInterval = 1;
    public float MinExplodeDensity = 2.5f;
    public float FollowDistance = 10;

    public int NearEnemyCount = 3;

    [ComponentReference]
    private ISteeringController SteeringController;

    public Vector3 LastTargetPosition;
    [ComponentReference]
    private IExplosive Explosive;

    [ComponentReference]
    private IRespawnBase RespawnBase;

    private Vector3 OriginalForward;
    private Vector3 OriginalPosition;

    /// <summary>
    /// With SuperSpeed on, DoUpdate runs from FixedUpdate, otherwise from Update, so it runs in
    /// exactly one of the two.
    /// </summary>
    private bool UseFixedUpdate
    {
        get { return GameSpeedManager.Instance.SuperSpeed; }
    }

    /// <summary>
    /// Scales AwarenessDistance by AwarenessInverseFalloff, with the factor floored at 1 so the
    /// result is never below AwarenessDistance: 1000 × 1.2 = 1200.
    /// </summary>
    public float OuterAwarenessDistance
    {
        get
        {
            return AwarenessDistance * Mathf.Max(1, AwarenessInverseFalloff);
        }
    }

    private bool EnemyPreference(GameObject g, GameObject h)
    {
        return false;
    }

    private void DetectEnemies()
    {
        var mgr = TargetManager.Instance;
        // Keeps valid targets within AwarenessDistance, orders them by distance times a random
        // factor in 0.8–1.2 and keeps the first six. The jitter lets near-equal candidates swap: a
        // target 100 away can score up to 120 and rank behind one 110 away scoring as low as 88.
        Enemies = mgr.ValidTargets.Where(g => IsValidTarget(g) &&
                                                     Vector3.Distance(g.transform.position, gameObject.transform.position) <= AwarenessDistance).OrderBy(g => Vector3.Distance(g.transform.position, gameObject.transform.position)
                                                                                                                                                     * UnityEngine.Random.Range(0.8f, 1.2f)).Take(6).ToArray();
        LastDetection = Time.time;
    }

    private void UpdateDetection()
    {
        // Rescans only once more than DetectionFrequency seconds have passed, 0.5 s by default, so
        // Enemies can be that stale between scans.
        if (Time.time - LastDetection > DetectionFrequency)
            DetectEnemies();
    }

    private bool IsValidTarget(GameObject target)
    {
        if (target == null)
            return false;

        var team = target.GetComponent<ITeamAssignment>();
        var death = target.GetComponent<IDeathController>();
        var unitClass = target.GetComponent<IUnitClass>();

        // A target qualifies if it has no team component or counts as an enemy, is not dead, and
        // has a unit class that is known, not a mine type and not airborne. A missing unit class
        // rejects it.
        return (team == null || team.IsEnemy(gameObject)) &&
            (death == null || !death.IsDead) &&
                unitClass != null && unitClass.UnitType != UnitType.Unknown &&
                    unitClass.UnitType != UnitType.HeavyLandMine &&
                    unitClass.UnitType != UnitType.TrackedMine &&
                    unitClass != null && unitClass.MobilityType != MobilityType.Air;
    }

    private void UpdateNoFollow()
    {
        var steeringController = SteeringController;

        // Aims at a fixed point 500 units ahead of the spawn position along the spawn heading, so
        // an idle mine keeps to its original line rather than its current facing.
        var directionalTarget = OriginalPosition + OriginalForward * 500;
        steeringController.SetTargetPosition(directionalTarget);
    }

    private float GetOuterFollowDistance(float distance)
    {
        // Widens the stop radius for hysteresis: 10 × 1.2 = 12. With the follow distance of 0 used
        // while engaged it is also 0.
        return distance * Mathf.Max(1, FollowInverseFalloff);
    }

    private Vector3 GetTargetPosition(GameObject target)
    {
        var selfPos = gameObject.transform.position;
        var targetPos = target.transform.position;
        var targetController = target.GetComponent<IVehicleController>();
        var distance = Vector3.Distance(targetPos, selfPos);
        // Leads a moving target by its velocity times distance/20 seconds, capped at 5: at 60
        // units the lead is 3 s, at 200 units it is 5 s.
        if (targetController != null)
            targetPos += targetController.Velocity * Mathf.Min(5, distance / 20);
        return targetPos;
    }

    private void UpdateFollowTarget(GameObject target, float followDistance)
    {
        var selfPos = gameObject.transform.position;
        var steeringController = SteeringController;
        var targetPos = GetTargetPosition(target);

        var distance = Vector3.Distance(target.transform.position, selfPos);
        // Stops inside followDistance. Between followDistance and the widened radius it stops only
        // while steering is not chasing a position, so a stopped mine waits until the target
        // leaves the outer radius. UpdateEngaged passes 0, so neither test can hold and the mine
        // always chases.
        if ((distance < GetOuterFollowDistance(followDistance) && !steeringController.UseTargetPosition) || (distance < followDistance))
        {
            // We're at ease
            LastTargetPosition = new Vector3(0, 0, 0);
            steeringController.SetTargetSpeed(0);
            steeringController.SetConstantTurn(0);
        }
        else
        {
            var directionalTarget = (targetPos - selfPos).normalized;
            var dist = Vector3.Distance(targetPos, selfPos);
            // Drives toward the predicted point but stops short by 95% of followDistance.
            // Mathf.Max keeps the step non-negative when the mine is already closer than that.
            var desiredTarget = selfPos + directionalTarget * Mathf.Max(0, dist - followDistance * 0.95f);
            steeringController.SetTargetPosition(desiredTarget);
        }
    }

    private void ExplodeNearTarget(GameObject Target)
    {
        var distance = Vector3.Distance(Target.transform.position, gameObject.transform.position);
        // Uses the target's real position, not the lead point, so detonation waits until the
        // target itself is within ExplodeDistance.
        if (distance < ExplodeDistance)
        {
            Explosive.Explode();
        }
    }

    private void UpdateAtEase()
    {
        UpdateNoFollow();
    }

    private void ReturnToBase()
    {
        var respawnBase = RespawnBase;
        if (respawnBase != null)
            SteeringController.SetTargetPosition(respawnBase.RespawnPosition);
    }

    private void UpdateEngaged()
    {
        // If no target is held, it tries SelectNewTarget once more. If none is found, the mine
        // heads for the respawn base while BehaviourMode stays Engaged.
        if (Target == null)
        {
            var newTarget = SelectNewTarget();
            if (newTarget != null)
            {
                BehaviourMode = BehaviourMode.Engaged;
                Target = newTarget;
            }
        }
        if (Target != null)
        {
            UpdateFollowTarget(Target, 0);
            ExplodeNearTarget(Target);
        }
        else
        {
            ReturnToBase();
        }
    }

    private void UpdateBehaviour()
    {
        switch (BehaviourMode)
        {
            case BehaviourMode.AtEase:
                UpdateAtEase();
                break;
            case BehaviourMode.Engaged:
                UpdateEngaged();
                break;
            default:
                break;
        }
    }

    public GameObject SelectNewTarget()
    {
        // Checks only the head first and filters the whole array only when the head is invalid.
        // The filtered list is written back so later calls see it. An empty array gives null.
        if (Enemies.Length == 0)
            return null;
        if (!IsValidTarget(Enemies[0]))
            Enemies = Enemies.Where(g => IsValidTarget(g)).ToArray();
        if (Enemies.Length == 0)
            return null;
        return Enemies[0];
    }

    private void UpdateBehaviourMode()
    {
        // Drops a target that died, changed side or otherwise fails IsValidTarget before choosing
        // again.
        if (Target != null && !IsValidTarget(Target))
            Target = null;
        
        if (Enemies.Length > 0)
        {
            if (Target == null)
            {
                var newTarget = SelectNewTarget();
                if (newTarget != null)
                {
                    BehaviourMode = BehaviourMode.Engaged;
                    Target = newTarget;
                }
            }
            else if (Enemies[0] != null)
            {
                var distance = Vector3.Distance(gameObject.transform.position, Target.transform.position);
                var distanceNew = Vector3.Distance(gameObject.transform.position, Enemies[0].transform.position);
                // Switches only when the best candidate is under 80% of the current target's
                // distance and the current target is more than 5 away. At 50 versus 35 the ratio
                // is 0.7 and it switches, but within 5 units it stays committed.
                if (distanceNew / distance < 0.8f && distance > 5)
                {
                    var newTarget = SelectNewTarget();
                    if (newTarget != null)
                    {
                        BehaviourMode = BehaviourMode.Engaged;
                        Target = newTarget;
                    }
                }
            }
        }
    }

    private void DoUpdate()
    {
        // Detection refreshes Enemies, the mode update validates and picks Target from it, and the
        // behaviour then acts on that Target.
        UpdateDetection();
        UpdateBehaviourMode();
        UpdateBehaviour();
    }

    private void FixedUpdate()
    {
        if (UseFixedUpdate)
            DoUpdate();
    }

    private void Update()
    {
        if (!UseFixedUpdate)
            DoUpdate();
    }

    private void Start()
    {
        LastDetection = Time.time - UnityEngine.Random.Range(0, DetectionFrequency);
        // The start pose is saved once, and UpdateNoFollow steers relative to it for the mine's
        // whole life.
        OriginalForward = transform.forward;
        OriginalPosition = transform.position;
    }

    private void Awake()
    {
        // Awake runs before Start and any Update or FixedUpdate, so ComponentReference.Init(this)
        // happens before SteeringController, Explosive or RespawnBase are read.
        ComponentReference.Init(this);
    }
}
