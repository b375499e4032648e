/*
 * Runs one tank's AI each tick. It periodically sorts TargetManager's valid targets into near, far
 * and in-range enemy lists, keeps three targets and a behaviour mode up to date, then issues
 * steering and cannon commands for that mode. Each tick runs detection, then mode and target
 * upkeep, then behaviour, so behaviour always acts on targets checked that same tick. The tick
 * runs from FixedUpdate while the game speed manager reports super speed and from Update
 * otherwise. In Engaged mode the strategy depends on the dominant enemy type near the main target
 * and is re-chosen at most every StrategyChoiceFrequency seconds; ignition puts the tank into a
 * timed panic that drives it in reverse.
 */
using Pathfinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LegacyTankIntelligence : MonoBehaviour, IUnitIntelligence, IFlammableListener
{
	/// <summary>
	/// Captured in Start. The idle heading aims 500 units along OriginalForward from
	/// OriginalPosition, and swirl radius is measured against OriginalForward.
	/// </summary>
	private Vector3 OriginalForward;
	private Vector3 OriginalPosition;

	/// <summary>
	/// Enemies inside this radius count as near; enemies beyond it are still near if GetPreference
	/// gives them a positive score.
	/// </summary>
	public float AwarenessDistance = 100.0f;
	public float AwarenessInverseFalloff = 1.2f;
	public float FarFollowDistance = 80.0f;
	public float CloseFollowDistance = 50.0f;
	/// <summary>
	/// Widens the follow stop band through GetOuterFollowDistance; values below 1 act as 1.
	/// </summary>
	public float FollowInverseFalloff = 1.2f;
	/// <summary>
	/// OuterStrikingDistance multiplies by Min(1, this), so the default 1.2 leaves it equal to
	/// StrikingDistance and only values below 1 shrink it.
	/// </summary>
	public float StrikingInverseFalloff = 1.2f;

	/// <summary>
	/// SoftTarget is followed at FarFollowDistance only when Target is null. Target drives strategy
	/// choice. ImmediateTarget is the in-range enemy the cannon switches to when Target is out of
	/// reach.
	/// </summary>
	public GameObject SoftTarget = null;
	public GameObject Target = null;
	public GameObject ImmediateTarget = null;

	public BehaviourMode BehaviourMode = BehaviourMode.AtEase;

	/// <summary>
	/// Filled by DetectEnemies with up to six entries each, sorted by preference and then jittered
	/// distance.
	/// </summary>
	public GameObject[] NearEnemies = null;
	public GameObject[] FarEnemies = null;
	public GameObject[] ImmediateEnemies = null;

	public float LastDetection = -1;
	public bool PreferParts = true;
	public float DetectionFrequency = 0.5f;

	public float AtEaseSpeed = 15.0f;
	/// <summary>
	/// Looked up by GetUnitTypeStrategy. LighterTankStrategy has no initializer, so it holds the
	/// enum's zero value unless set in the inspector.
	/// </summary>
	public TankStrategy ArtilleryStrategy = TankStrategy.Charge;
	public TankStrategy AntiTankStrategy = TankStrategy.Charge;
	public TankStrategy SameTankStrategy = TankStrategy.Follow;
	public TankStrategy HeavierTankStrategy = TankStrategy.RandomWander;
	public TankStrategy LighterTankStrategy;
	public TankStrategy BunkerStrategy = TankStrategy.RandomWander;
	/// <summary>
	/// A target whose type is listed here always gets Charge, whatever the surrounding group is
	/// made of.
	/// </summary>
	public UnitType[] RamUnitTypes;
	private float SwirlDistance = 65.0f;
	private float SwirlAngle = 60.0f;
	/// <summary>
	/// A value of -1 means no orbit radius yet. It is computed once per random-wander stint and
	/// reset to -1 whenever the strategy is not RandomWander.
	/// </summary>
	private float SwirlOrbit = -1;

	public float LastStrategyChoice = -1;
	public float StrategyChoiceFrequency = 2.0f;

	public int NearEnemyCount = 3;

	/// <summary>
	/// Fields marked ComponentReference are assigned by ComponentReference.Init(this) in Awake.
	/// </summary>
	[ComponentReference]
	private ISteeringController SteeringController;

	[ComponentReference]
	private ICannonSteeringController CannonSteeringController;

	[ComponentReference]
	private ICannonAimController CannonAimController;

	public Vector3 LastTargetPosition;

	[ComponentReference]
	private IVehicleController VehicleController;

	public float PanicDuration = 8.0f;
	/// <summary>
	/// Holds -1 when not panicking; otherwise the Time.time at which panic ends.
	/// </summary>
	public float PanicUntil = -1;

	public TankStrategy CurrentStrategy;

	[ComponentReference]
	private IUnitClass UnitClass;
	/// <summary>
	/// The enemy center and swirl point from the last wander plan, compared each tick to decide
	/// whether to plan again.
	/// </summary>
	private Vector3? RandomWanderCenter = null;
	public Vector3? RandomWanderTarget = null;

	/// <summary>
	/// May be absent; SetAvoidObstacles checks for null before toggling it.
	/// </summary>
	[ComponentReference]
	private CollisionAvoidanceEnhancement CollisionAvoidanceEnhancement;

	private bool UseFixedUpdate
	{
		get
		{
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}

	/// <summary>
	/// Awareness radius scaled by AwarenessInverseFalloff, with the factor clamped to at least 1.
	/// With the defaults this is 100 * 1.2 = 120.
	/// </summary>
	public float OuterAwarenessDistance
	{
		get
		{
			return AwarenessDistance * Mathf.Max(1, AwarenessInverseFalloff);
		}
	}

	/// <summary>
	/// Example: a followDistance of 50 with the default falloff of 1.2 gives 60.
	/// </summary>
	private float GetOuterFollowDistance(float distance)
	{
		return distance * Mathf.Max(1, FollowInverseFalloff);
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
			return StrikingDistance * Mathf.Min(1, StrikingInverseFalloff);
		}
	}

	/// <summary>
	/// UnitTypePreferenceSet is rebuilt from UnitTypePreference in Awake and used for lookups in
	/// GetPreference.
	/// </summary>
	public UnitType[] UnitTypePreference;
	public HashSet<UnitType> UnitTypePreferenceSet;

	/// <summary>
	/// Scores 10 for a type in UnitTypePreferenceSet, plus 5 for a part when PreferParts is set, so
	/// scores are 0, 5, 10 or 15. A preferred type therefore always outranks a part that is only a
	/// part. Objects without IUnitClass score 0.
	/// </summary>
	private int GetPreference(GameObject g)
	{
		IUnitClass unit = g.GetComponent<IUnitClass>();
		int preference = 0;
		if (unit != null && UnitTypePreferenceSet.Contains(unit.UnitType))
		{
			preference = 1;
		}
		preference *= 10;
		if (unit != null && PreferParts && unit.IsPart)
		{
			preference += 5;
		}
		return preference;
	}

	/// <summary>
	/// Any positive preference makes an enemy aware regardless of distance, so preferred types and
	/// parts never land in FarEnemies.
	/// </summary>
	private bool IsAwareOf(GameObject g)
	{
		return Vector3.Distance(g.transform.position, gameObject.transform.position) <= AwarenessDistance ||
			GetPreference(g) > 0;
	}
	
	/// <summary>
	/// Near and far lists use the same source and opposite IsAwareOf results, so an enemy appears
	/// in at most one of them; each list is capped at six.
	/// </summary>
	private void DetectEnemies()
	{
		TargetManager instance = TargetManager.Instance;

		// Sorted by preference, highest first; the random 0.8 to 1.2 factor
		// jitters distance so equally placed tanks do not all pick the same enemy.
		NearEnemies = instance.ValidTargets.Where(g => IsValidTarget(g) && IsAwareOf(g))
			.OrderByDescending(g => GetPreference(g))
			.ThenBy(g => Vector3.Distance(g.transform.position, gameObject.transform.position) * UnityEngine.Random.Range(0.8f, 1.2f))
			.Take(6).ToArray();

		FarEnemies = instance.ValidTargets.Where(g => IsValidTarget(g) && !IsAwareOf(g))
			.OrderByDescending(g => GetPreference(g))
			.ThenBy(g => Vector3.Distance(g.transform.position, gameObject.transform.position) * UnityEngine.Random.Range(0.8f, 1.2f))
			.Take(6).ToArray();

		// Drawn only from NearEnemies, so an in-range enemy outside the top six near entries is
		// never an immediate candidate.
		ImmediateEnemies = NearEnemies.Where(g => Vector3.Distance(g.transform.position, gameObject.transform.position) < StrikingDistance).Take(6).ToArray();

		LastDetection = Time.time;
	}

	/// <summary>
	/// Start backdates LastDetection by a random fraction of DetectionFrequency, so tanks created
	/// together scan on different frames.
	/// </summary>
	private void UpdateDetection()
	{
		if (Time.time - LastDetection > DetectionFrequency)
		{
			DetectEnemies();
		}
	}

	/// <summary>
	/// Accepts only objects with an IUnitClass. The unit must not be of type None or either mine
	/// type and must not be airborne; it must have no team or be an enemy team, and must not be
	/// dead.
	/// </summary>
	private bool IsValidTarget(GameObject target)
	{
		if (target == null)
		{
			return false;
		}
		ITeamAssignment team = target.GetComponent<ITeamAssignment>();
		IDeathController dead = target.GetComponent<IDeathController>();
		IUnitClass unit = target.GetComponent<IUnitClass>();
		return (team == null || team.IsEnemy(this.gameObject)) &&
			(dead == null || !dead.IsDead) &&
			(unit != null && unit.UnitType != UnitType.None && unit.UnitType != UnitType.HeavyLandMine && unit.UnitType != UnitType.TrackedMine) && (unit != null && unit.MobilityType != MobilityType.Air);
	}

	/// <summary>
	/// Drives toward a point 500 units ahead of the spawn position along the spawn heading, so an
	/// idle tank keeps its original line of travel.
	/// </summary>
	private void UpdateNoFollow()
	{
		Vector3 forward = OriginalPosition + OriginalForward * 500;
		SteeringController.SetTargetPosition(forward);
	}

	/// <summary>
	/// Either stops the tank near the target or steers it to a point on the straight line toward
	/// the target.
	/// </summary>
	private void UpdateFollowTarget(GameObject target, float followDistance)
	{
		ISteeringController steer = SteeringController;
		Vector3 position = gameObject.transform.position;
		Vector3 targetPosition = target.transform.position;
		float distance = Vector3.Distance(targetPosition, position);
		// Hysteresis: in target-position mode the tank keeps moving until it is closer than
		// followDistance, and once out of that mode it stays still until it is beyond the outer
		// distance. With defaults and followDistance 50, a stopped tank waits until the target is
		// 60 away.
		if (distance < GetOuterFollowDistance(followDistance) && !steer.UseTargetPosition || distance < followDistance)
		{
			LastTargetPosition = new Vector3(0, 0, 0);
			steer.SetTargetSpeed(0);
			steer.SetConstantTurn(0);
		}
		else
		{
			Vector3 direction = (targetPosition - position).normalized;
			float outerDistance = Vector3.Distance(targetPosition, position);
			// Stops 95% of followDistance short of the target. At 100 units with followDistance
			// 50, the destination is 100 - 47.5 = 52.5 units along the direction.
			Vector3 destination = position + direction * Mathf.Max(0, outerDistance - (followDistance * 0.95f));
			steer.SetTargetPosition(destination);
		}
	}

	/// <summary>
	/// Aims at the target's Rigidbody center of mass when it has one.
	/// </summary>
	private void UpdateChargeAtTarget(GameObject target)
	{
		IVehicleController vehicle = VehicleController;
		ISteeringController steer = SteeringController;
		Vector3 position = gameObject.transform.position;
		Vector3 targetPosition = target.transform.position;
		Rigidbody targetRigid = target.GetComponent<Rigidbody>();
		if (targetRigid != null)
		{
			targetPosition = targetRigid.worldCenterOfMass;
		}
		float distance = Vector3.Distance(targetPosition, position);
		// Within 30 units it disables obstacle avoidance and drives at full speed straight at the
		// target; farther out it re-enables avoidance and follows with a 5-unit stop distance.
		if (distance < 30)
		{
			SetAvoidObstacles(false);
			Vector3 direction = (targetPosition - position);
			// Flattening the direction keeps the heading horizontal when the target sits higher or
			// lower.
			direction.y = 0;
			direction.Normalize();
			steer.SetTargetDirection(direction);
			steer.SetTargetSpeed(vehicle.MaxSpeed);
		}
		else
		{
			SetAvoidObstacles(true);
			UpdateFollowTarget(target, 5.0f);
		}
	}

	/// <summary>
	/// Keeps aiming at target unless it is beyond OuterStrikingDistance and an immediate target
	/// exists, in which case it swaps to the in-range one. It fires continuously only while the
	/// cannon reports the aim point visible.
	/// </summary>
	private void UpdateCannonFireAtTarget(GameObject target, GameObject immediateTarget)
	{
		if (immediateTarget != null)
		{
			if (Vector3.Distance(target.transform.position, base.transform.position) > OuterStrikingDistance)
			{
				target = immediateTarget;
			}
		}
		ICannonSteeringController cannon = this.CannonSteeringController;
		Vector3 targetPosition = target.transform.position;
		Rigidbody targetRigid = target.GetComponent<Rigidbody>();
		if (targetRigid != null)
		{
			targetPosition = targetRigid.worldCenterOfMass;
		}
		cannon.SetTargetPosition(targetPosition);
		if (cannon.IsTargetVisible(targetPosition))
		{
			cannon.SetFireMode(FireMode.ContinuoutFire);
		}
		else
		{
			cannon.SetFireMode(FireMode.HoldFire);
		}
	}

	/// <summary>
	/// Points the barrel along the local forward axis and holds fire.
	/// </summary>
	private void UpdateCannonIdle()
	{
		ICannonSteeringController cannon = this.CannonSteeringController;
		cannon.SetLocalTargetDirection(new Vector3(0, 0, 1));
		cannon.SetFireMode(FireMode.HoldFire);
	}

	private void UpdateAtEase()
	{
		UpdateNoFollow();
		UpdateCannonIdle();
	}

	/// <summary>
	/// Bunkers, artillery types, anti-tank units, bases, artillery trucks, anti-air guns and
	/// officer cars map to fixed strategy fields. Any other type compares heaviness by enum order:
	/// if this tank's value is higher it uses LighterTankStrategy, if lower HeavierTankStrategy,
	/// and if equal SameTankStrategy.
	/// </summary>
	private TankStrategy GetUnitTypeStrategy(UnitType unitType, UnitHeaviness heaviness)
	{
		TankStrategy strategy = TankStrategy.Follow;
		if (unitType == UnitType.MilitaryBunker)
		{
			strategy = BunkerStrategy;
		}
		else if (unitType == UnitType.Artillery || unitType == UnitType.HeavyArtillery)
		{
			strategy = ArtilleryStrategy;
		}
		else if (unitType == UnitType.AntiTank)
		{
			strategy = AntiTankStrategy;
		}
		else if (unitType == UnitType.MilitaryBase)
		{
			strategy = ArtilleryStrategy;
		}
		else if (unitType == UnitType.AirportBase)
		{
			strategy = LighterTankStrategy;
		}
		else if (unitType == UnitType.ArtilleryTruck)
		{
			strategy = LighterTankStrategy;
		}
		else if (unitType == UnitType.AntiAirGun)
		{
			strategy = ArtilleryStrategy;
		}
		else if (unitType == UnitType.OfficerCar)
		{
			strategy = LighterTankStrategy;
		}
		else if ((int)UnitClass.Heaviness > (int)heaviness)
		{
			strategy = LighterTankStrategy;
		}
		else if ((int)UnitClass.Heaviness < (int)heaviness)
		{
			strategy = HeavierTankStrategy;
		}
		else
		{
			strategy = SameTankStrategy;
		}
		return strategy;
	}

	/// <summary>
	/// Counts enemies per (type, heaviness) pair and returns the pair with the highest count.
	/// Because the comparison is strict, a tie keeps whichever pair the dictionary enumerates
	/// first.
	/// </summary>
	private void GetDominantUnitType(GameObject[] enemyGroup, out UnitType dominantType, out UnitHeaviness dominantHeaviness)
	{
		var counts = new Dictionary<UnitType, Dictionary<UnitHeaviness, int>>();
		foreach (GameObject enemy in enemyGroup)
		{
			IUnitClass unitClass = enemy.GetComponent<IUnitClass>();
			if (unitClass != null)
			{
				if (!counts.ContainsKey(unitClass.UnitType))
				{
					counts[unitClass.UnitType] = new Dictionary<UnitHeaviness, int>();
				}
				if (!counts[unitClass.UnitType].ContainsKey(unitClass.Heaviness))
				{
					counts[unitClass.UnitType][unitClass.Heaviness] = 0;
				}
				counts[unitClass.UnitType][unitClass.Heaviness] += 1;
			}
		}
		// An empty group, or one with no IUnitClass components, yields LightTank and Light.
		dominantType = UnitType.LightTank;
		dominantHeaviness = UnitHeaviness.Light;
		int maxCount = 0;
		foreach (var pair in counts)
		{
			UnitType type = pair.Key;
			foreach (var pair2 in pair.Value)
			{
				UnitHeaviness heaviness = pair2.Key;
				int count = pair2.Value;
				if (count > maxCount)
				{
					dominantType = type;
					dominantHeaviness = heaviness;
					maxCount = count;
				}
			}
		}
	}

	/// <summary>
	/// Starts from the strategy for the group's dominant pair. When the group calls for Charge, the
	/// target's own type and heaviness refine the choice, and a refined RandomWander becomes
	/// Follow. Example: a mostly-artillery group gives Charge by default; if the target is a
	/// same-weight tank, SameTankStrategy applies, which is Follow by default.
	/// </summary>
	private TankStrategy GetTargetStrategy(GameObject target, GameObject[] enemyGroup)
	{
		UnitType dominantType;
		UnitHeaviness dominantHeaviness;
		GetDominantUnitType(enemyGroup, out dominantType, out dominantHeaviness);
		var strategy = GetUnitTypeStrategy(dominantType, dominantHeaviness);
		var targetUnitClass = target.GetComponent<IUnitClass>();
		if (RamUnitTypes.Contains(targetUnitClass.UnitType))
		{
			strategy = TankStrategy.Charge;
		}
		else if (strategy == TankStrategy.Charge && targetUnitClass != null)
		{
			strategy = GetUnitTypeStrategy(targetUnitClass.UnitType, targetUnitClass.Heaviness);
			if (strategy == TankStrategy.RandomWander)
			{
				strategy = TankStrategy.Follow;
			}
		}
		return strategy;
	}

	/// <summary>
	/// Returns the mean enemy position, or this tank's own position for an empty group.
	/// </summary>
	private Vector3 GetEnemyGroupCenter(GameObject[] enemyGroup)
	{
		if (enemyGroup.Length > 0)
		{
			var center = new Vector3(0, 0, 0);
			foreach (GameObject enemy in enemyGroup)
			{
				center += enemy.transform.position;
			}
			center = center / enemyGroup.Length;
			return center;
		}
		else
		{
			return gameObject.transform.position;
		}
	}

	/// <summary>
	/// Returns a horizontal unit vector pointing from the enemy center to this tank.
	/// </summary>
	private Vector3 GetEnemyGroupDirection(Vector3 center)
	{
		Vector3 direction = gameObject.transform.position - center;
		direction.y = 0;
		// When the tank sits on the center, a random horizontal direction is used, and its forward
		// vector is the fallback if that random vector is also near zero.
		if (direction.magnitude <= 0.01f)
		{
			direction = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
			if (direction.magnitude <= 0.01f)
			{
				direction = gameObject.transform.forward;
			}
		}
		direction.Normalize();
		return direction;
	}

	/// <summary>
	/// With the default SwirlAngle of 60, rotates by minus a random 48 to 72 degrees about the
	/// vertical axis.
	/// </summary>
	private Vector3 GetSwirlDirection(Vector3 originalDirection)
	{
		var angle = UnityEngine.Random.Range(SwirlAngle * 0.8f, SwirlAngle * 1.2f);
		return Quaternion.AngleAxis(-angle, Vector3.up) * originalDirection;
	}

	/// <summary>
	/// Places the wander point SwirlOrbit away from the enemy center along the rotated
	/// away-direction.
	/// </summary>
	private Vector3 GetSwirlTargetPosition(GameObject[] group)
	{
		Vector3 enemyCenter = GetEnemyGroupCenter(group);
		Vector3 directionAway = GetEnemyGroupDirection(enemyCenter);
		directionAway.Normalize();
		Vector3 swirlDirection = GetSwirlDirection(directionAway);
		float angle = Vector3.Angle(OriginalForward, -directionAway);
		// The sign of the cross product's y component turns the unsigned angle into a signed one.
		if (Vector3.Cross(OriginalForward, -directionAway).y < 0)
		{
			angle *= -1;
		}
		// The signed angle is clamped to ±45° and scales SwirlDistance between 0.2x and 1.8x. With
		// the default 65, an angle of 45 gives 13, 0 gives 65, and -45 gives 117.
		if (SwirlOrbit < 0)
		{
			SwirlOrbit = SwirlDistance *
				(1.0f - 0.8f * Mathf.Max(-1, Mathf.Min(1, angle / 45.0f)));
		}
		Vector3 position = enemyCenter + swirlDirection * SwirlOrbit;
		return position;
	}

	private void UpdateRandomWander(GameObject[] group)
	{
		ISteeringController steering = SteeringController;
		var enemyCenter = GetEnemyGroupCenter(group);
		// Keeps the current plan while the steering goal is at least 20 units away, lies within 20
		// units of the stored wander target, and the enemy center has moved no more than 20 units.
		if (steering.UseTargetPosition && Vector3.Distance(steering.TargetPosition, gameObject.transform.position) >= 20.0f &&
			RandomWanderCenter != null && Vector3.Distance(enemyCenter, RandomWanderCenter.Value) <= 20.0f &&
			RandomWanderTarget != null && Vector3.Distance(steering.TargetPosition, RandomWanderTarget.Value) <= 20.0f)
		{
			// do nothing
		}
		else
		{
			// Otherwise it plans again and stores both the new center and the new target for the
			// next comparison.
			RandomWanderCenter = enemyCenter;
			RandomWanderTarget = GetSwirlTargetPosition(group);
			steering.SetTargetPosition(RandomWanderTarget.Value);
		}
	}

	private void SetAvoidObstacles(bool value)
	{
		if (CollisionAvoidanceEnhancement != null)
		{
			CollisionAvoidanceEnhancement.enabled = value;
		}
	}

	private void UpdateEngaged()
	{
		if (Target != null)
		{
			// A LastStrategyChoice of -1 forces an immediate choice when the target changes.
			if (Time.time - LastStrategyChoice > StrategyChoiceFrequency)
			{
				CurrentStrategy = GetTargetStrategy(Target, NearEnemies);
				LastStrategyChoice = Time.time;
			}
			// Resetting the orbit makes the next random-wander stint compute a fresh radius.
			if (CurrentStrategy != TankStrategy.RandomWander)
			{
				SwirlOrbit = -1;
			}
			// Charge toggles avoidance itself by distance, so only the other strategies restore it
			// here.
			if (CurrentStrategy != TankStrategy.Charge)
			{
				SetAvoidObstacles(true);
			}
			if (CurrentStrategy == TankStrategy.FarFollow)
			{
				UpdateFollowTarget(Target, FarFollowDistance);
				UpdateCannonFireAtTarget(Target, ImmediateTarget);
			}
			else if (CurrentStrategy == TankStrategy.Follow)
			{
				UpdateFollowTarget(Target, CloseFollowDistance);
				UpdateCannonFireAtTarget(Target, ImmediateTarget);
			}
			else if (CurrentStrategy == TankStrategy.Charge)
			{
				UpdateChargeAtTarget(Target);
				UpdateCannonFireAtTarget(Target, ImmediateTarget);
			}
			else
			{
				// Any strategy other than FarFollow, Follow or Charge falls through to random
				// wander around NearEnemies.
				UpdateRandomWander(NearEnemies);
				UpdateCannonFireAtTarget(Target, ImmediateTarget);
			}
		}
		else if (SoftTarget != null)
		{
			// With no Target, a SoftTarget is followed at far distance while the cannon still
			// engages it or an immediate target.
			UpdateFollowTarget(SoftTarget, FarFollowDistance);
			UpdateCannonFireAtTarget(SoftTarget, ImmediateTarget);
		}
		else
		{
			UpdateNoFollow();
			UpdateCannonIdle();
		}
	}

	/// <summary>
	/// Set by ignition and cleared by extinguishing. While it is true, any mode other than Panic
	/// switches to Panic on the next tick.
	/// </summary>
	public bool IsFiredAt = false;

	/// <summary>
	/// Reverses at full speed without turning.
	/// </summary>
	private void UpdatePanic()
	{
		SteeringController.SetTargetSpeed(-VehicleController.MaxSpeed);
		SteeringController.SetConstantTurn(0);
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
		else if (BehaviourMode == BehaviourMode.Panic)
		{
			UpdatePanic();
		}
	}

	/// <summary>
	/// Prunes invalid entries only when the first one is invalid. The pruned array replaces
	/// NearEnemies until the next scan, and the method returns null when nothing remains.
	/// </summary>
	public GameObject SelectNewTarget()
	{
		if (NearEnemies.Length == 0)
		{
			return null;
		}
		else if (!IsValidTarget(NearEnemies[0]))
		{
			NearEnemies = NearEnemies.Where(g => IsValidTarget(g)).ToArray();
		}
		if (NearEnemies.Length == 0)
		{
			return null;
		}
		return NearEnemies[0];
	}

	public GameObject SelectNewImmediateTarget()
	{
		if (ImmediateEnemies.Length == 0)
		{
			return null;
		}
		else if (!IsValidTarget(ImmediateEnemies[0]))
		{
			ImmediateEnemies = ImmediateEnemies.Where(g => IsValidTarget(g)).ToArray();
		}
		if (ImmediateEnemies.Length == 0)
		{
			return null;
		}
		return ImmediateEnemies[0];
	}

	public GameObject SelectNewSoftTarget()
	{
		if (FarEnemies.Length == 0)
		{
			return null;
		}
		else if (!IsValidTarget(FarEnemies[0]))
		{
			FarEnemies = FarEnemies.Where(g => IsValidTarget(g)).ToArray();
		}
		if (FarEnemies.Length > 0)
		{
			return FarEnemies[0];
		}
		return null;
	}

	private void UpdateBehaviourMode()
	{
		// Panic always expires into Engaged, not AtEase. A tank still burning re-enters Panic on
		// the following tick.
		if (BehaviourMode == BehaviourMode.Panic)
		{
			if (Time.time > PanicUntil)
			{
				PanicUntil = -1;
				BehaviourMode = BehaviourMode.Engaged;
			}
		}
		else
		{
			if (IsFiredAt)
			{
				PanicUntil = (Time.time + PanicDuration);
				BehaviourMode = BehaviourMode.Panic;
			}
		}
		// Clearing Target also resets LastStrategyChoice, so the next target gets its strategy at
		// once.
		if (Target != null && !IsValidTarget(Target))
		{
			Target = null;
			LastStrategyChoice = -1;
		}
		if (ImmediateTarget != null && !IsValidTarget(ImmediateTarget))
		{
			ImmediateTarget = null;
		}
		if (SoftTarget != null && !IsValidTarget(SoftTarget))
		{
			SoftTarget = null;
		}
		// An immediate target is dropped once it moves beyond OuterStrikingDistance.
		if (ImmediateTarget != null && Vector3.Distance(ImmediateTarget.transform.position, base.transform.position) > OuterStrikingDistance)
		{
			ImmediateTarget = null;
		}
		// A new Target also becomes SoftTarget. Acquiring it moves AtEase to Engaged but never
		// cuts a panic short.
		if (Target == null && NearEnemies.Length > 0)
		{
			var newTarget = SelectNewTarget();
			if (newTarget != null)
			{
				if (BehaviourMode != BehaviourMode.Panic)
				{
					BehaviourMode = BehaviourMode.Engaged;
				}
				Target = newTarget;
				LastStrategyChoice = -1;
				SoftTarget = Target;
			}
		}
		if (ImmediateTarget == null && NearEnemies.Length > 0)
		{
			var newTarget = SelectNewImmediateTarget();
			if (newTarget != null)
			{
				if (BehaviourMode != BehaviourMode.Panic)
				{
					BehaviourMode = BehaviourMode.Engaged;
				}
				ImmediateTarget = newTarget;
			}
		}
		// Far enemies alone never take the tank out of AtEase; they only supply a SoftTarget once
		// it is already engaged or panicking.
		if (BehaviourMode != BehaviourMode.AtEase &&
			Target == null && SoftTarget == null &&
			FarEnemies.Length > 0)
		{
			SoftTarget = SelectNewSoftTarget();
		}
	}

	private void Start()
	{
		LastDetection = Time.time - UnityEngine.Random.Range(0, DetectionFrequency);
		OriginalForward = this.transform.forward;
		OriginalPosition = this.transform.position;
	}

	/// <summary>
	/// The order matters: targets are refreshed and validated before behaviour reads them.
	/// </summary>
	private void DoUpdate()
	{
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

	/// <summary>
	/// Guarantees UnitTypePreferenceSet exists before GetPreference reads it, even when no
	/// preferences are set.
	/// </summary>
	private void Awake()
	{
		ComponentReference.Init(this);
		if (UnitTypePreference == null)
		{
			UnitTypePreference = new UnitType[] { };
		}
		UnitTypePreferenceSet = new HashSet<UnitType>(UnitTypePreference);
	}

	void IFlammableListener.OnIgnition()
	{
		IsFiredAt = true;
	}

	void IFlammableListener.OnExtinghished()
	{
		IsFiredAt = false;
	}
}
