/*
 * Steers an officer car toward a point among its allies while keeping clear of enemies. Each tick,
 * DoUpdate refreshes the Enemies and Allies arrays at most once per DetectionFrequency, updates
 * the behaviour mode and goal, then sends the steering controller either a target position or a
 * full reverse speed. SelectNewTarget blends inverse-distance-weighted centres of other officer
 * cars, other allies and enemies into one goal. The work runs from FixedUpdate while super speed
 * is on and from Update otherwise, so only one of the two loops drives it at a time.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(ISteeringController))]
[RequireComponent(typeof(ITeamAssignment))]
[RequireComponent(typeof(IVehicleController))]
public class LegacyOfficerCarIntelligence : MonoBehaviour, IUnitIntelligence
{
    public float AwarenessDistance = 1000f;
    public float AwarenessInverseFalloff = 1.2f;

    /// <summary>
    /// AwarenessDistance stretched by AwarenessInverseFalloff, and never below AwarenessDistance
    /// itself: 1000 with 1.2 gives 1200.
    /// </summary>
    public float OuterAwarenessDistance { get { return AwarenessDistance * Mathf.Max(1f, AwarenessInverseFalloff); } }

    public float LastDetection = -1f;
    public float DetectionFrequency = 0.5f;

    public GameObject[] Enemies;
    public GameObject[] Allies;

    bool IsValidAlly(GameObject g)
    {
        var team = g.GetComponent<ITeamAssignment>();
        var death = g.GetComponent<IDeathController>();
        var unit = g.GetComponent<IUnitClass>();

        // Mines and untyped units are excluded. Unlike enemies, allies are not limited by
        // AwarenessDistance.
        return team != null && team.IsAlly(gameObject)
            && (death == null || !death.IsDead)
            && unit != null && unit.UnitType != UnitType.None
                && unit.UnitType != UnitType.HeavyLandMine
                && unit.UnitType != UnitType.TrackedMine;
    }

    void DetectEnemies()
    {
        var tm = TargetManager.Instance;

        Enemies = tm.ValidTargets.Where(g => IsValidTarget(g)
                                         && Vector3.Distance(g.transform.position, gameObject.transform.position) <= AwarenessDistance).ToArray();

        Allies = tm.ValidTargets.Where(g => IsValidAlly(g)).ToArray();

        LastDetection = Time.time;
    }

    void UpdateDetection()
    {
        if (Time.time - LastDetection > DetectionFrequency)
        {
            DetectEnemies();
        }
    }

    bool IsValidTarget(GameObject target)
    {
        if (target == null) return false;

        var team = target.GetComponent<ITeamAssignment>();
        var death = target.GetComponent<IDeathController>();
        var unit = target.GetComponent<IUnitClass>();

        // A target with no team component is treated as an enemy. Dead units and mines never
        // qualify.
        return (team == null || team.IsEnemy(gameObject)) && (death == null || !death.IsDead)
            && (unit != null && unit.UnitType != UnitType.None
                && unit.UnitType != UnitType.HeavyLandMine
                && unit.UnitType != UnitType.TrackedMine);
    }

    public BehaviourMode BehaviourMode = BehaviourMode.Engaged;
    public float PanicDuration = 3f;
    public float PanicUntil = -1f;
    public int NearEnemyCount = 3;
    public float KeepDistance = 150f;

    [ComponentReference]
    ISteeringController SteeringController;

    [ComponentReference]
    IVehicleController VehicleController;

    bool UseFixedUpdate => GameSpeedManager.Instance.SuperSpeed;
    public bool IsFiredAt;

    Vector3 OriginalForward;
    Vector3 OriginalPosition;

    void UpdateNoFollow()
    {
        var steer = SteeringController;
        // With no target, the car heads for a point 500 units ahead of the position and facing
        // recorded in Start.
        var targetPos = OriginalPosition + OriginalForward * 500f;
        steer.SetTargetPosition(targetPos);
    }

    void UpdateFollowTarget(Vector3 target)
    {
        var steer = SteeringController;
        steer.SetTargetPosition(target);
    }

    void UpdateAtEase()
    {
        UpdateNoFollow();
    }

    void UpdatePanic()
    {
        // Panic means reversing at full speed without turning.
        SteeringController.SetTargetSpeed(-VehicleController.MaxSpeed);
        SteeringController.SetConstantTurn(0f);
    }

    public bool HasTarget;
    public Vector3 TargetPosition;

    public float LastRetest = -1f;
    public float RetestDensityInterval = 1f;

    void UpdateBehaviourMode()
    {
        // Panic ends once PanicUntil passes. IsFiredAt is checked afterwards, so while it stays
        // set the panic window keeps moving forward.
        if (BehaviourMode == BehaviourMode.Panic && Time.time > PanicUntil)
        {
            PanicUntil = -1f;
            BehaviourMode = BehaviourMode.Engaged;
        }

        if (IsFiredAt)
        {
            PanicUntil = Time.time + PanicDuration;
            BehaviourMode = BehaviourMode.Panic;
        }

        if (HasTarget)
        {
            var dist = Vector3.Distance(transform.position, TargetPosition);

            // Within 15 units the target is dropped, and the next block picks a new one in the
            // same tick when allies exist.
            if (dist < 15)
            {
                HasTarget = false;
            }
        }

        if (!HasTarget && Allies.Length > 0)
        {
            HasTarget = true;
            TargetPosition = SelectNewTarget();
            LastRetest = Time.time;
        }

        // A fresh goal replaces the current one only if it lies more than 40 units away, so small
        // shifts do not make the steering jitter.
        if (HasTarget && Time.time - LastRetest > RetestDensityInterval)
        {
            LastRetest = Time.time;

            var newTarget = SelectNewTarget();

            if (Vector3.Distance(newTarget, TargetPosition) > 40f)
            {
                TargetPosition = newTarget;
            }
        }
    }

    void UpdateEngaged()
    {
        if (HasTarget)
        {
            UpdateFollowTarget(TargetPosition);
        }
        else
        {
            UpdateNoFollow();
        }
    }

    void UpdateBehaviour()
    {
        if (BehaviourMode == BehaviourMode.Panic)
        {
            UpdatePanic();
        }
        else
        {
            UpdateEngaged();
        }
    }

    public Vector3 SelectNewTarget()
    {
        if (Allies.Length == 0)
        {
            return transform.position;
        }

        var carGoal = new Vector3(0, 0, 0);
        var carWeight = 0f;

        var otherGoal = new Vector3(0, 0, 0);
        var otherWeight = 0f;

        foreach (var ally in Allies)
        {
            // The car excludes itself in case it appears in its own Allies list.
            if (ally == gameObject) continue;

            var dist = Vector3.Distance(gameObject.transform.position, ally.transform.position);

            // The clamp caps the weight at 10 for overlapping units and avoids dividing by zero.
            // An ally 10 away weighs 0.1, one 100 away weighs 0.01.
            if (dist < 0.1f)
            {
                dist = 0.1f;
            }

            var weight = 1f / dist;

            var type = ally.GetComponent<IUnitClass>();

            if (type.UnitType == UnitType.OfficerCar)
            {
                carWeight += weight;
                carGoal += ally.transform.position * weight;
            }
            else
            {
                otherWeight += weight;
                otherGoal += ally.transform.position * weight;
            }
        }

        if (carWeight > 0.01f)
        {
            carGoal /= carWeight;
        }
        else
        {
            // If no officer cars are weighted in, their centre falls back to this car's own
            // position, and the same holds for the other allies below.
            carGoal = gameObject.transform.position;
        }

        if (otherWeight > 0.01f)
        {
            otherGoal /= otherWeight;
        }
        else
        {
            otherGoal = gameObject.transform.position;
        }

        var goal = otherGoal;

        // While the other cars' centre is within 30 units, the goal is pushed along
        // carGoal→otherGoal in proportion to how close it is. With a car centre 10 away the factor
        // is 20, so an offset of (2,0,0) moves the goal by (40,0,0).
        var compressFactor = Mathf.Max(0, 30f - Vector3.Distance(carGoal, gameObject.transform.position));
        goal += (otherGoal - carGoal) * compressFactor;

        if (Enemies.Length > 0)
        {
            var enemyGoal = new Vector3(0, 0, 0);
            var enemyWeight = 0f;

            foreach (var enemy in Enemies)
            {
                var dist = Vector3.Distance(gameObject.transform.position, enemy.transform.position);

                if (dist <= 0.1f)
                {
                    dist = 0.1f;
                }

                var weight = 1f / dist;
                enemyWeight += weight;
                enemyGoal += enemy.transform.position * weight;
            }

            if (enemyWeight > 0.01f)
            {
                enemyGoal /= enemyWeight;
            }

            // A goal nearer than KeepDistance to the enemy centre is moved straight away by the
            // shortfall. KeepDistance 150 at 100 apart moves it 50 further, leaving it 150 away.
            // If the two points coincide, the normalized direction is zero and no push happens.
            var awayAmount = Mathf.Max(0, KeepDistance - Vector3.Distance(goal, enemyGoal));

            goal += (goal - enemyGoal).normalized * awayAmount;
        }

        return goal;
    }

    void DoUpdate()
    {
        UpdateDetection();
        UpdateBehaviourMode();
        UpdateBehaviour();
    }

    void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void Update()
    {
        if (!UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    private void Start()
    {
        // Backdating by a random fraction of the interval spreads detection passes of many cars
        // across frames.
        LastDetection = Time.time - UnityEngine.Random.Range(0f, DetectionFrequency);

        OriginalForward = transform.forward;
        OriginalPosition = transform.position;
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
