/*
 * Drives an anti-tank cannon without the state machine: each tick refreshes enemy lists on a
 * timer, picks or switches the target, then steers and fires the cannon for the current
 * BehaviourMode. Target is the enemy fired at; SoftTarget is only aimed at with fire held, and
 * falls back to the closest enemy beyond AwarenessDistance when nothing else is held. The tick
 * runs from FixedUpdate while GameSpeedManager reports super speed and from Update otherwise, so
 * it runs in exactly one of the two.
 */
using System.Linq;
using UnityEngine;

public class LegacyAntiTankIntelligence : MonoBehaviour, IUnitIntelligence
{
    #region Target wrangling

    public GameObject SoftTarget;
    public GameObject Target;

    public float AwarenessDistance = 100;
    public float AwarenessInverseFalloff = 1.2f;
    public float StrikingDistanceInverseFalloff = 1.2f;

    public BehaviourMode BehaviourMode = BehaviourMode.AtEase;

    [ComponentReference]
    private ICannonSteeringController CannonSteeringController;
    [ComponentReference]
    private ICannonAimController CannonAimController;

    public GameObject[] NearEnemies;
    public GameObject ClosestFarEnemy;

    public Vector3 LastTargetPosition = new Vector3();
    public float LastDetection = -1;
    public float DetectionFrequency = 0.5f;
    public float MaxTargetDivergence = 5;

    public int NearEnemyCount = 3;

    #endregion

    #region Derived properties

    private bool UseFixedUpdate
    {
        get
        {
            return GameSpeedManager.Instance.SuperSpeed;
        }
    }

    public float OuterAwarenessDistance
    {
        get
        {
            return AwarenessDistance * Mathf.Max(1f, AwarenessInverseFalloff);
        }
    }

    public float StrikingDistance
    {
        get
        {
            return CannonAimController.StrikingDistance;
        }
    }

    public float OuterStrikingDistance
    {
        get
        {
            // A held target is dropped once farther than this: with StrikingDistance 50 and the
            // default factor 1.2 that is 60 m; a factor below 1 counts as 1.
            return StrikingDistance * Mathf.Max(1f, StrikingDistanceInverseFalloff);
        }
    }

    #endregion

    #region Target detection

    private void DetectEnemies()
    {
        var targetMh = TargetManager.Instance;
        // Sort keys are scaled by a random 0.8 to 1.2, so enemies at similar range may swap: one
        // at 45 m can get key 36 and rank ahead of one at 40 m keyed 48.
        NearEnemies = targetMh.ValidTargets.Where(
            g => IsValidTarget(g) && Vector3.Distance(g.transform.position, gameObject.transform.position)
            <= AwarenessDistance)
            .OrderBy(g => Vector3.Distance(g.transform.position, gameObject.transform.position) * UnityEngine.Random.Range(0.8f, 1.2f)).ToArray();
        // Only the single nearest enemy outside AwarenessDistance is kept, or null when there is
        // none.
        ClosestFarEnemy = targetMh.ValidTargets.Where(
            g => IsValidTarget(g) && Vector3.Distance(g.transform.position, gameObject.transform.position)
            > AwarenessDistance)
            .OrderBy(g => Vector3.Distance(g.transform.position, gameObject.transform.position) * UnityEngine.Random.Range(0.8f, 1.2f)).FirstOrDefault();
        LastDetection = Time.time;
    }

    private void UpdateDetection()
    {
        // Re-detects only once DetectionFrequency seconds have passed; between runs NearEnemies
        // can hold objects that have since died or left.
        if (Time.time - LastDetection > DetectionFrequency)
        {
            DetectEnemies();
        }
    }

    private bool IsValidTarget(GameObject target)
    {
        if (target == null)
        {
            return false;
        }
        var teamAss = target.GetComponent<ITeamAssignment>();
        var dead = target.GetComponent<IDeathController>();
        var unitClass = target.GetComponent<IUnitClass>();
        // A missing team or death component counts as hostile or alive, while a missing unit class
        // rejects the object.
        return (teamAss == null || teamAss.IsEnemy(gameObject))
            && (dead == null || !dead.IsDead)
            && unitClass != null
            && unitClass.UnitType != UnitType.Tank
            && unitClass.UnitType != UnitType.HeavyLandMine
            && unitClass.UnitType != UnitType.TrackedMine
            && unitClass != null
            && unitClass.MobilityType != MobilityType.Air;
    }

    #endregion

    #region Behaviour
    private void UpdateFireAtTarget(GameObject target)
    {
        var cannon = CannonSteeringController;
        // Aims at the rigidbody's world center of mass when there is one, otherwise at the
        // transform position; fire is continuous only while the cannon reports the point visible.
        Vector3? targetPosition = target.transform.position;
        var rigidbody = target.GetComponent<Rigidbody>();
        if (rigidbody != null)
        {
            targetPosition = rigidbody.worldCenterOfMass;
        }

        cannon.SetTargetPosition(targetPosition.Value);
        if (cannon.IsTargetVisible(targetPosition.Value))
        {
            cannon.SetFireMode(FireMode.ContinuoutFire);
        }
        else
        {
            cannon.SetFireMode(FireMode.HoldFire);
        }
    }

    private void UpdateFollowTarget(GameObject target)
    {
        var cannon = CannonSteeringController;
        Vector3? targetPosition = target.transform.position;
        var rigidbody = target.GetComponent<Rigidbody>();
        if (rigidbody != null)
        {
            targetPosition = rigidbody.worldCenterOfMass;
        }

        cannon.SetTargetPosition(targetPosition.Value);
        // Same aiming as UpdateFireAtTarget, but fire is always held.
        cannon.SetFireMode(FireMode.HoldFire);
    }

    private void UpdateCannonIdle()
    {
        var cannon = CannonSteeringController;
        cannon.SetConstantTurn(0);
        cannon.SetFireMode(FireMode.HoldFire);
    }

    private void UpdateAtEase()
    {
        UpdateCannonIdle();
    }

    private void UpdateEngaged()
    {
        if (Target != null)
        {
            UpdateFireAtTarget(Target);
        }
        else if (SoftTarget != null)
        {
            UpdateFollowTarget(SoftTarget);
        }
        else
        {
            UpdateCannonIdle();
        }
    }

    private void UpdateBehaviour()
    {
        if (BehaviourMode == BehaviourMode.AtEase)
        {
            UpdateAtEase();
        }
        else if (BehaviourMode == BehaviourMode.Engaged)
        {
            UpdateEngaged();
        }
    }

    public GameObject SelectNewTarget()
    {
        // Returns the first near enemy; NearEnemies is refiltered only when that first entry has
        // become invalid, so invalid entries further down stay until the next detection.
        if (NearEnemies.Length == 0)
        {
            return null;
        }

        if (!IsValidTarget(NearEnemies[0]))
        {
            NearEnemies = NearEnemies.Where(g => IsValidTarget(g)).ToArray();
        }

        if (NearEnemies.Length == 0)
        {
            return null;
        }

        return NearEnemies[0];
    }

    private void UpdateBehaviourMode()
    {
        if (Target != null && !IsValidTarget(Target))
        {
            Target = null;
        }

        // Targets are dropped once invalid or beyond OuterStrikingDistance; SoftTarget can still
        // point at the dropped object, so UpdateEngaged keeps aiming at it with fire held.
        if (Target != null && Vector3.Distance(Target.transform.position, gameObject.transform.position) > OuterStrikingDistance)
        {
            Target = null;
        }

        if (Target == null && NearEnemies.Length > 0)
        {
            var newTarget = SelectNewTarget();
            if (newTarget != null)
            {
                BehaviourMode = BehaviourMode.Engaged;
                Target = newTarget;
                SoftTarget = Target;
            }
        }

        // Switches only to a candidate closer than 80% of the current distance: with the target at
        // 50 m the new one must be under 40 m. Right after acquisition the candidate is the same
        // object, so no switch happens.
        if (Target != null)
        {
            var newTarget = SelectNewTarget();
            if (newTarget != null && Vector3.Distance(gameObject.transform.position, newTarget.transform.position) <
                Vector3.Distance(gameObject.transform.position, Target.transform.position) * 0.8f)
            {
                BehaviourMode = BehaviourMode.Engaged;
                Target = newTarget;
                SoftTarget = Target;
            }
        }

        if (BehaviourMode != BehaviourMode.AtEase && Target == null && SoftTarget == null && ClosestFarEnemy != null)
        {
            SoftTarget = ClosestFarEnemy;
        }
    }

    #endregion

    #region MonoBehaviour

    private void DoUpdate()
    {
        // Detection runs first so target choices use the freshest lists, and cannon commands come
        // last.
        UpdateDetection();
        UpdateBehaviourMode();
        UpdateBehaviour();
    }

    private void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    private void Update()
    {
        if (!UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void Start()
    {
        // Backdating the detection clock by a random part of DetectionFrequency staggers detection
        // across units.
        LastDetection = Time.time - UnityEngine.Random.Range(0, DetectionFrequency);
    }
    #endregion

    void Awake()
    {
        // Fills the component references before any update reads the cannon controllers.
        ComponentReference.Init(this);
    }
}
