/*
 * Standalone artillery brain that works without the state machine. Each tick runs in FixedUpdate
 * under super speed and in Update otherwise. A tick runs detection at most once per
 * DetectionFrequency, then refreshes Target, SoftTarget and BehaviourMode, then drives the cannon.
 * Detection splits valid enemies into a jittered near list, lying between the blind spot and
 * AwarenessDistance, and a single closest far enemy. Non-artillery units are preferred whenever
 * any are near. When Engaged, the cannon fires at Target if it is visible, tracks SoftTarget with
 * fire held if not, and idles otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LegacyArtilleryIntelligence : MonoBehaviour, IUnitIntelligence
{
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
			// For example, 100 × max(1, 1.2) = 120. The Max keeps the outer distance from dropping
			// below AwarenessDistance.
			return this.AwarenessDistance * Mathf.Max(1f, this.AwarenessInverseFalloff);
		}
	}

	public float StrikingDistance
	{
		get
		{
			return this.CannonAimController.StrikingDistance;
		}
	}

	public float OuterStrikingDistance
	{
		get
		{
			// Targets are dropped only beyond this widened range, for example 100 × 1.2 = 120.
			// This stops units hovering at the edge from flickering in and out.
			return this.StrikingDistance * Mathf.Max(1f, this.StrikingDistanceInverseFalloff);
		}
	}

	private bool EnemyPreference(GameObject g, GameObject h)
	{
		return false;
	}

	private bool IsNonArtillery(GameObject g)
	{
		IUnitClass unitClass = g.GetComponent<IUnitClass>();
		// A target with no unit class counts as non-artillery.
		return unitClass == null || (unitClass.UnitType != UnitType.Artillery && unitClass.UnitType != UnitType.HeavyArtillery);
	}

	private void DetectEnemies()
	{
		TargetManager targetManager = TargetManager.Instance;
		float blindSpotDistance = this.CannonAimController.BlindSpotDistance;
		IEnumerable<GameObject> nearCandidates = from g in targetManager.ValidTargets
		where this.IsValidTarget(g) && Vector3.Distance(g.transform.position, base.gameObject.transform.position) <= this.AwarenessDistance && Vector3.Distance(g.transform.position, base.gameObject.transform.position) >= blindSpotDistance
		select g;
		// The preference is decided from near candidates only, but it is applied to the far
		// candidates too. A lone far non-artillery unit therefore does not filter out far
		// artillery.
		bool hasNonArtillery = nearCandidates.Any(new Func<GameObject, bool>(this.IsNonArtillery));
		if (hasNonArtillery)
		{
			nearCandidates = nearCandidates.Where(new Func<GameObject, bool>(this.IsNonArtillery));
		}
		// OrderBy computes each key once, scaling each distance by its own random factor between
		// 0.8 and 1.2. Enemies at 50 and 55 can swap order, since 50 × 1.2 = 60 exceeds 55 × 0.8 =
		// 44.
		this.NearEnemies = (from g in nearCandidates
		orderby Vector3.Distance(g.transform.position, base.gameObject.transform.position) * UnityEngine.Random.Range(0.8f, 1.2f)
		select g).ToArray<GameObject>();
		// Far candidates have no upper distance bound and no blind-spot check.
		IEnumerable<GameObject> farCandidates = from g in targetManager.ValidTargets
		where this.IsValidTarget(g) && Vector3.Distance(g.transform.position, base.gameObject.transform.position) > this.AwarenessDistance
		select g;
		if (hasNonArtillery)
		{
			farCandidates = farCandidates.Where(new Func<GameObject, bool>(this.IsNonArtillery));
		}
		this.ClosestFarEnemy = (from g in farCandidates
		orderby Vector3.Distance(g.transform.position, base.gameObject.transform.position) * UnityEngine.Random.Range(0.8f, 1.2f)
		select g).FirstOrDefault<GameObject>();
		this.LastDetection = Time.time;
	}

	private void UpdateDetection()
	{
		// Strictly greater, so detection runs on the first tick after DetectionFrequency seconds
		// have fully elapsed.
		if (Time.time - this.LastDetection > this.DetectionFrequency)
		{
			this.DetectEnemies();
		}
	}

	private bool IsValidTarget(GameObject target)
	{
		if (target == null)
		{
			return false;
		}
		ITeamAssignment teamAssignment = target.GetComponent<ITeamAssignment>();
		IDeathController deathController = target.GetComponent<IDeathController>();
		IUnitClass unitClass = target.GetComponent<IUnitClass>();
		// A unit class is required. Missing team or death components pass. Unclassified units,
		// heavy land mines, tracked mines and air units are rejected.
		return (teamAssignment == null || teamAssignment.IsEnemy(base.gameObject)) && (deathController == null || !deathController.IsDead) && unitClass != null && unitClass.UnitType != UnitType.None && unitClass.UnitType != UnitType.HeavyLandMine && unitClass.UnitType != UnitType.TrackedMine && unitClass != null && unitClass.MobilityType != MobilityType.Air;
	}

	private void UpdateFireAtTarget(GameObject target)
	{
		ICannonSteeringController cannonSteeringController = this.CannonSteeringController;
		Vector3 position = target.transform.position;
		Rigidbody targetRigidbody = target.GetComponent<Rigidbody>();
		if (targetRigidbody != null)
		{
			// Aims at the rigidbody's centre of mass when there is one, then adds the velocity
			// lead.
			position = targetRigidbody.worldCenterOfMass;
		}
		IVehicleController targetVehicle = target.GetComponent<IVehicleController>();
		if (targetVehicle != null)
		{
			position += targetVehicle.Velocity * this.VelocityPredicion;
		}
		cannonSteeringController.SetTargetPosition(position);
		// Only fires when the cannon reports line of sight to the aim point.
		if (cannonSteeringController.IsTargetVisible(position))
		{
			cannonSteeringController.SetFireMode(FireMode.ContinuoutFire);
		}
		else
		{
			cannonSteeringController.SetFireMode(FireMode.HoldFire);
		}
	}

	private void UpdateFollowTarget(GameObject target)
	{
		ICannonSteeringController cannonSteeringController = this.CannonSteeringController;
		Vector3 position = target.transform.position;
		IVehicleController targetVehicle = target.GetComponent<IVehicleController>();
		if (targetVehicle != null)
		{
			position += targetVehicle.Velocity * this.VelocityPredicion;
		}
		cannonSteeringController.SetTargetPosition(position);
		// Tracking only; the cannon turns toward the target but never fires.
		cannonSteeringController.SetFireMode(FireMode.HoldFire);
	}

	private void UpdateCannonIdle()
	{
		ICannonSteeringController cannonSteeringController = this.CannonSteeringController;
		cannonSteeringController.SetFireMode(FireMode.HoldFire);
		cannonSteeringController.SetConstantTurn(0f);
	}

	private void UpdateAtEase()
	{
		this.UpdateCannonIdle();
	}

	private void UpdateEngaged()
	{
		if (this.Target != null)
		{
			this.UpdateFireAtTarget(this.Target);
		}
		else if (this.SoftTarget != null)
		{
			this.UpdateFollowTarget(this.SoftTarget);
		}
		else
		{
			this.UpdateCannonIdle();
		}
	}

	private void UpdateBehaviour()
	{
		if (this.BehaviourMode == BehaviourMode.AtEase)
		{
			this.UpdateAtEase();
		}
		else if (this.BehaviourMode == BehaviourMode.Engaged)
		{
			this.UpdateEngaged();
		}
	}

	public GameObject SelectNewTarget()
	{
		// Only the head of the list is checked. If the head is invalid, the whole array is
		// refiltered and stored back, so later calls start from the pruned list.
		if (this.NearEnemies.Length == 0)
		{
			return null;
		}
		if (!this.IsValidTarget(this.NearEnemies[0]))
		{
			this.NearEnemies = this.NearEnemies.Where(delegate(GameObject g)
			{
				return this.IsValidTarget(g);
			}).ToArray<GameObject>();
		}
		if (this.NearEnemies.Length == 0)
		{
			return null;
		}
		return this.NearEnemies[0];
	}

	private void UpdateBehaviourMode()
	{
		// Drops a target that has become invalid or moved beyond OuterStrikingDistance.
		if (this.Target != null && !this.IsValidTarget(this.Target))
		{
			this.Target = null;
		}
		if (this.Target != null && Vector3.Distance(this.Target.transform.position, base.gameObject.transform.position) > this.OuterStrikingDistance)
		{
			this.Target = null;
		}
		if (this.Target == null && this.NearEnemies.Length > 0)
		{
			// A new target also becomes SoftTarget and puts the unit in Engaged mode.
			GameObject gameObject = this.SelectNewTarget();
			if (gameObject != null)
			{
				this.BehaviourMode = BehaviourMode.Engaged;
				this.Target = gameObject;
				this.SoftTarget = this.Target;
			}
		}
		// SoftTarget is never cleared in this method, so the far-enemy fallback applies only when
		// no earlier SoftTarget remains.
		if (this.BehaviourMode != BehaviourMode.AtEase && this.Target == null && this.SoftTarget == null && this.ClosestFarEnemy != null)
		{
			this.SoftTarget = this.ClosestFarEnemy;
		}
	}

	private void DoUpdate()
	{
		// Order matters: detection feeds target choice, which feeds the cannon commands within the
		// same tick.
		this.UpdateDetection();
		this.UpdateBehaviourMode();
		this.UpdateBehaviour();
	}

	private void FixedUpdate()
	{
		if (this.UseFixedUpdate)
		{
			this.DoUpdate();
		}
	}

	private void Update()
	{
		if (!this.UseFixedUpdate)
		{
			this.DoUpdate();
		}
	}

	private void Start()
	{
		// Backdates the last detection by a random fraction of the interval, so units spawned
		// together do not all run detection on the same frame.
		this.LastDetection = Time.time - UnityEngine.Random.Range(0f, this.DetectionFrequency);
	}

	private void Awake()
	{
		// Binds the cannon controllers before any Start or update callback dereferences them.
		ComponentReference.Init(this);
	}

	public float AwarenessDistance = 100f;

	public float AwarenessInverseFalloff = 1.2f;

	public float StrikingDistanceInverseFalloff = 1.2f;

	public float LastDetection = -1f;

	/// <summary>
	/// Seconds between detection passes.
	/// </summary>
	public float DetectionFrequency = 0.5f;

	public float MaxTargetDivergence = 5f;

	public GameObject SoftTarget;

	public GameObject Target;

	public BehaviourMode BehaviourMode;

	public int NearEnemyCount = 3;

	public GameObject[] NearEnemies;

	public GameObject ClosestFarEnemy;

	[ComponentReference]
	private ICannonSteeringController CannonSteeringController;

	[ComponentReference]
	private ICannonAimController CannonAimController;

	public Vector3 LastTargetPosition;

	/// <summary>
	/// Left at its default of zero, aiming and tracking use the target's current position with no
	/// lead.
	/// </summary>
	public float VelocityPredicion;
}
