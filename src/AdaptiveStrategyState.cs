using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Engaged steering of a tank. Every StrategyChoiceFrequency seconds it picks a strategy from the
/// dominant type and heaviness of the near enemies (RamUnitTypes always charge), then follows the
/// near target close or far, charges it with obstacle avoidance off, or wanders around the enemy
/// group. With only a far target it follows that at FarFollowDistance.
/// </summary>
[Serializable]
public class AdaptiveStrategyState : IntelligenceStateBase
{
	public float FarFollowDistance = 80.0f;
	public float CloseFollowDistance = 50.0f;
	public float FollowInverseFalloff = 1.2f;
	public float ChargeDistance = 30.0f;

	public TankStrategy ArtilleryStrategy = TankStrategy.Charge;
	public TankStrategy AntiTankStrategy = TankStrategy.Charge;
	public TankStrategy SameTankStrategy = TankStrategy.Follow;
	public TankStrategy HeavierTankStrategy = TankStrategy.RandomWander;
	public TankStrategy LighterTankStrategy;
	public TankStrategy BunkerStrategy = TankStrategy.RandomWander;
	public UnitType[] RamUnitTypes;

	public float SwirlDistance = 65.0f;
	public float SwirlAngle = 60.0f;
	private float SwirlOrbit = -1;
	private Vector3? RandomWanderCenter;
	private Vector3? RandomWanderTarget;

	public float StrategyChoiceFrequency = 2.0f;
	public float LastStrategyChoice = -1;
	public TankStrategy CurrentStrategy;
	private GameObject StrategyTarget;

	private Vector3 OriginalForward;

	[ComponentReference]
	private ISteeringController SteeringController;
	[ComponentReference]
	private IVehicleController VehicleController;
	[ComponentReference]
	private IUnitClass UnitClass;
	[ComponentReference]
	private CollisionAvoidanceEnhancement CollisionAvoidanceEnhancement;

	public EnemyDetectionState EnemyDetection { get; set; }
	public TargetSelectionState TargetSelection { get; set; }

	protected override void OnRegister()
	{
		ComponentReference.Init(this);
		OriginalForward = GameObject.transform.forward;
	}

	protected override void OnEnter()
	{
		LastStrategyChoice = -1;
	}

	protected override void OnExit()
	{
		SetAvoidObstacles(true);
		SwirlOrbit = -1;
	}

	protected override void OnFixedUpdateState()
	{
		var target = TargetSelection.NearTarget;
		if (target != null)
		{
			// A new target forces a new choice.
			if (target != StrategyTarget || Time.time - LastStrategyChoice > StrategyChoiceFrequency)
			{
				StrategyTarget = target;
				CurrentStrategy = GetTargetStrategy(target, GetNearEnemies());
				LastStrategyChoice = Time.time;
			}
			if (CurrentStrategy != TankStrategy.RandomWander)
				SwirlOrbit = -1;
			if (CurrentStrategy != TankStrategy.Charge)
				SetAvoidObstacles(true);

			if (CurrentStrategy == TankStrategy.FarFollow)
				UpdateFollowTarget(target, FarFollowDistance);
			else if (CurrentStrategy == TankStrategy.Follow)
				UpdateFollowTarget(target, CloseFollowDistance);
			else if (CurrentStrategy == TankStrategy.Charge)
				UpdateChargeAtTarget(target);
			else
				UpdateRandomWander(GetNearEnemies());
		}
		else if (TargetSelection.FarTarget != null)
		{
			SetAvoidObstacles(true);
			UpdateFollowTarget(TargetSelection.FarTarget, FarFollowDistance);
		}
	}

	private GameObject[] GetNearEnemies()
	{
		return EnemyDetection.NearEnemies.Take(EnemyDetection.NearEnemyCount).Where(g => g != null).ToArray();
	}

	private void SetAvoidObstacles(bool value)
	{
		if (CollisionAvoidanceEnhancement != null)
			CollisionAvoidanceEnhancement.enabled = value;
	}

	private void UpdateFollowTarget(GameObject target, float followDistance)
	{
		var steer = SteeringController;
		Vector3 position = GameObject.transform.position;
		Vector3 targetPosition = target.transform.position;
		float distance = Vector3.Distance(targetPosition, position);
		// Stops inside followDistance, or inside the outer band while not driving to a position.
		if (distance < followDistance * Mathf.Max(1, FollowInverseFalloff) && !steer.UseTargetPosition || distance < followDistance)
		{
			steer.SetTargetSpeed(0);
			steer.SetConstantTurn(0);
		}
		else
		{
			Vector3 direction = (targetPosition - position).normalized;
			steer.SetTargetPosition(position + direction * Mathf.Max(0, distance - followDistance * 0.95f));
		}
	}

	/// <summary>
	/// Within ChargeDistance it rams straight at the target's centre of mass at full speed with
	/// obstacle avoidance off; farther out it follows to 5 with avoidance on.
	/// </summary>
	private void UpdateChargeAtTarget(GameObject target)
	{
		Vector3 position = GameObject.transform.position;
		Vector3 targetPosition = target.transform.position;
		var targetRigid = target.GetComponent<Rigidbody>();
		if (targetRigid != null)
			targetPosition = targetRigid.worldCenterOfMass;
		if (Vector3.Distance(targetPosition, position) < ChargeDistance)
		{
			SetAvoidObstacles(false);
			Vector3 direction = targetPosition - position;
			direction.y = 0;
			SteeringController.SetTargetDirection(direction.normalized);
			SteeringController.SetTargetSpeed(VehicleController.MaxSpeed);
		}
		else
		{
			SetAvoidObstacles(true);
			UpdateFollowTarget(target, 5.0f);
		}
	}

	/// <summary>
	/// Named building and support types map to fixed strategies; otherwise a lighter enemy than this
	/// tank gets LighterTankStrategy, a heavier one HeavierTankStrategy, an equal one SameTankStrategy.
	/// </summary>
	private TankStrategy GetUnitTypeStrategy(UnitType unitType, UnitHeaviness heaviness)
	{
		if (unitType == UnitType.MilitaryBunker)
			return BunkerStrategy;
		if (unitType == UnitType.Artillery || unitType == UnitType.HeavyArtillery || unitType == UnitType.MilitaryBase || unitType == UnitType.AntiAirGun)
			return ArtilleryStrategy;
		if (unitType == UnitType.AntiTank)
			return AntiTankStrategy;
		if (unitType == UnitType.AirportBase || unitType == UnitType.ArtilleryTruck || unitType == UnitType.OfficerCar)
			return LighterTankStrategy;
		if ((int)UnitClass.Heaviness > (int)heaviness)
			return LighterTankStrategy;
		if ((int)UnitClass.Heaviness < (int)heaviness)
			return HeavierTankStrategy;
		return SameTankStrategy;
	}

	/// <summary>
	/// The most common (type, heaviness) pair; ties keep the first found, an empty group gives a
	/// light LightTank.
	/// </summary>
	private void GetDominantUnitType(GameObject[] enemyGroup, out UnitType dominantType, out UnitHeaviness dominantHeaviness)
	{
		var counts = new Dictionary<KeyValuePair<UnitType, UnitHeaviness>, int>();
		var order = new List<KeyValuePair<UnitType, UnitHeaviness>>();
		foreach (GameObject enemy in enemyGroup)
		{
			var unitClass = enemy.GetComponent<IUnitClass>();
			if (unitClass == null)
				continue;
			var key = new KeyValuePair<UnitType, UnitHeaviness>(unitClass.UnitType, unitClass.Heaviness);
			if (!counts.ContainsKey(key))
			{
				counts[key] = 0;
				order.Add(key);
			}
			counts[key] += 1;
		}
		dominantType = UnitType.LightTank;
		dominantHeaviness = UnitHeaviness.Light;
		int maxCount = 0;
		foreach (var key in order)
		{
			if (counts[key] > maxCount)
			{
				dominantType = key.Key;
				dominantHeaviness = key.Value;
				maxCount = counts[key];
			}
		}
	}

	/// <summary>
	/// The group's strategy, unless the target itself is a ram type (charge); a group strategy of
	/// Charge is checked against the target's own type, and wandering around it becomes Follow.
	/// </summary>
	private TankStrategy GetTargetStrategy(GameObject target, GameObject[] enemyGroup)
	{
		UnitType dominantType;
		UnitHeaviness dominantHeaviness;
		GetDominantUnitType(enemyGroup, out dominantType, out dominantHeaviness);
		var strategy = GetUnitTypeStrategy(dominantType, dominantHeaviness);
		var targetUnitClass = target.GetComponent<IUnitClass>();
		if (targetUnitClass != null && RamUnitTypes.Contains(targetUnitClass.UnitType))
		{
			strategy = TankStrategy.Charge;
		}
		else if (strategy == TankStrategy.Charge && targetUnitClass != null)
		{
			strategy = GetUnitTypeStrategy(targetUnitClass.UnitType, targetUnitClass.Heaviness);
			if (strategy == TankStrategy.RandomWander)
				strategy = TankStrategy.Follow;
		}
		return strategy;
	}

	private Vector3 GetEnemyGroupCenter(GameObject[] enemyGroup)
	{
		if (enemyGroup.Length == 0)
			return GameObject.transform.position;
		var center = Vector3.zero;
		foreach (GameObject enemy in enemyGroup)
			center += enemy.transform.position;
		return center / enemyGroup.Length;
	}

	private Vector3 GetEnemyGroupDirection(Vector3 center)
	{
		Vector3 direction = GameObject.transform.position - center;
		direction.y = 0;
		if (direction.magnitude <= 0.01f)
		{
			direction = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
			if (direction.magnitude <= 0.01f)
				direction = GameObject.transform.forward;
		}
		return direction.normalized;
	}

	/// <summary>
	/// A point on an orbit around the enemy centre, turned 0.8 to 1.2 × SwirlAngle from the way
	/// away from it; the orbit radius is fixed once per wander episode from how far the enemies lie
	/// off the spawn heading.
	/// </summary>
	private Vector3 GetSwirlTargetPosition(GameObject[] group)
	{
		Vector3 enemyCenter = GetEnemyGroupCenter(group);
		Vector3 directionAway = GetEnemyGroupDirection(enemyCenter);
		var swirlAngle = UnityEngine.Random.Range(SwirlAngle * 0.8f, SwirlAngle * 1.2f);
		Vector3 swirlDirection = Quaternion.AngleAxis(-swirlAngle, Vector3.up) * directionAway;
		float angle = Vector3.Angle(OriginalForward, -directionAway);
		if (Vector3.Cross(OriginalForward, -directionAway).y < 0)
			angle *= -1;
		if (SwirlOrbit < 0)
			SwirlOrbit = SwirlDistance * (1.0f - 0.8f * Mathf.Max(-1, Mathf.Min(1, angle / 45.0f)));
		return enemyCenter + swirlDirection * SwirlOrbit;
	}

	/// <summary>
	/// Keeps the current wander point while it is 20 or more away and neither it nor the enemy
	/// centre has moved 20; otherwise picks a new one.
	/// </summary>
	private void UpdateRandomWander(GameObject[] group)
	{
		var steering = SteeringController;
		var enemyCenter = GetEnemyGroupCenter(group);
		if (steering.UseTargetPosition && Vector3.Distance(steering.TargetPosition, GameObject.transform.position) >= 20.0f &&
			RandomWanderCenter != null && Vector3.Distance(enemyCenter, RandomWanderCenter.Value) <= 20.0f &&
			RandomWanderTarget != null && Vector3.Distance(steering.TargetPosition, RandomWanderTarget.Value) <= 20.0f)
			return;
		RandomWanderCenter = enemyCenter;
		RandomWanderTarget = GetSwirlTargetPosition(group);
		steering.SetTargetPosition(RandomWanderTarget.Value);
	}
}
