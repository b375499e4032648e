/*
 * Fires physical shells from a barrel point on the Cannon object. Fire checks readiness, spends
 * ammo, resets Reload to 0 and queues a release time FireDelay seconds ahead. On each tick,
 * DoUpdate refills Reload and UpdateFireQueue hands due entries to DoFire. DoFire spawns the
 * bullet, launches and spins it with impulses, pushes recoil into an optional Rigidbody and
 * notifies fire listeners. The tick runs in FixedUpdate while GameSpeedManager reports SuperSpeed
 * and in Update otherwise, and the remaining getters report weapon stats from the bullet prefab
 * and sibling components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CannonFireController : MonoBehaviour, ICannonFireController, IWeaponInfo, ITurretFireController, IFireController {
	public bool HideInfo {get{return false;}}
	
	private bool UseFixedUpdate {
		get{ return GameSpeedManager.Instance.SuperSpeed;}
	}
	
	private float TimeDelta {
		get{ return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; }
	}
	
	public GameObject Cannon;
	public GameObject BulletPrefab;
	
	/// <summary>
	/// Time between volleys in seconds.
	/// </summary>
	public float ReloadTime = 3f;
	
	/// <summary>
	/// Reload progress runs from 0 (just fired) to 1 (loaded), and any value at or above 0.99
	/// counts as loaded.
	/// </summary>
	public float Reload;
	
	/// <summary>
	/// Initial speed of shell in meters/second.
	/// </summary>
	public float _MuzzleSpeed = 700f;
	public float MuzzleSpeed { get { return _MuzzleSpeed; } }
	
	public float _MuzzleSlowDown = 1f;
	public float MuzzleSlowDown { 
		get { 
			return _MuzzleSlowDown;
		}
		set {
			_MuzzleSlowDown = value;
		}
	}
	
	public Vector3 _BarrelPosition = new Vector3(0, 0, 0);
	public Vector3 _BarrelRotation = new Vector3(0, 0, 0);
	
	/// <summary>
	/// Maximum degree of deviation from true aim.
	/// </summary>
	public float _Inaccuracy = 3f;
	
	/// <summary>
	/// Barrel caliber in meters.
	/// Used for calculating shell spin.
	/// </summary>
	public float BarrelCaliber = 0.07f;
	
	/// <summary>
	/// The twists per caliber of barrel rifling.
	/// Used for calculating shell spin.
	/// </summary>
	public float RiflingTwist = 20f;
	
	public float RecoilForce = 100f;
	
	/// <summary>
	/// Delay between firing and bullet release in seconds.
	/// </summary>
	public float FireDelay = 0.75f;
	
	[ComponentReferenceList]
	IFireBurstController[] BurstControllers;
	
	[ComponentReference]
	IDeathController DeathController;
	
	[ComponentReferenceList]
	IFireListener[] FireListeners;
	
	[ComponentReference]
	IAmmoController AmmoController;
	
	[ComponentReference]
	IAimController AimController;
	
	[ComponentReference]
	IBurstInfo BurstInfo;
	
	[ComponentReference]
	ICannonTurnController CannonTurnController;
	
	[ComponentReference]
	ICannonVerticalTurnController CannonVerticalTurnController;
	
	[ComponentReference(NotNull=false)]
	Rigidbody Rigidbody;
	
	/// <summary>
	/// Holds the release times (Time.time values) of shots already paid for, in firing order, and
	/// is created in Awake.
	/// </summary>
	Queue<float> FireQueue;
	
	bool IsDead {
		get { return DeathController.IsDead; }
	}
	
	void OnDrawGizmosSelected() {
		Vector3 dir = BarrelDirection;
		Vector3 p1 = BarrelPosition;
		Vector3 p2 = p1 + dir * 5f;
		Gizmos.DrawLine(p1, p2);
		// Two 1.2 m strokes turned ±150° about the barrel's yaw axis form an arrowhead at the end
		// of the 5 m barrel line.
		Gizmos.DrawLine(p2, p2 + BarrelRotation * Quaternion.Euler(new Vector3(0, 150f, 0)) * Vector3.forward * 1.2f);
		Gizmos.DrawLine(p2, p2 + BarrelRotation * Quaternion.Euler(new Vector3(0, -150f, 0)) * Vector3.forward * 1.2f);
	}
	
	bool CanReload {
		get {
			IAmmoController controller = AmmoController;
			// Without an ammo controller the weapon never runs dry.
			return controller == null || controller.HasAmmo;
		}
	}
	
	void UpdateReload() {
		if(!CanReload)
			return;
		
		// Reload gains TimeDelta / ReloadTime per tick. With ReloadTime 3 and a 0.02 s step it
		// gains about 0.0067 a tick and passes 0.99 after about 149 ticks (~2.97 s), after which
		// it is snapped to exactly 1. Max keeps it from dropping if the step is negative.
		if(Reload < 0.99f) {
			bool wasReady = IsReady;
			Reload = Mathf.Max(Reload, Reload + TimeDelta / ReloadTime);
		} else
			Reload = 1f;
	}
	
	public bool IsReady {
		get {
			bool ready = Reload >= 0.99f;
			if(!ready)
				return ready;
			
			// Once loaded, every burst controller must also allow firing, and with none attached a
			// full Reload is enough.
			foreach(IFireBurstController controller in BurstControllers) {
				ready = ready && controller.CanFire();
			}
			return ready;
		}
	}
	
	public bool IsFiring {
		get {
			return !IsDead && FireQueue.Count > 0;
		}
	}
	
	public Vector3 BarrelPosition {
		get{ return Cannon.transform.TransformPoint(_BarrelPosition); }
	}
	
	Quaternion BarrelRotation {
		// The editable offset multiplies from the left, so it is applied after the cannon's own
		// rotation, about world axes.
		get { return Quaternion.Euler(_BarrelRotation) * Cannon.transform.rotation; }
	}
	
	public Vector3 BarrelDirection {
		get{ return BarrelRotation * Vector3.forward; }
	}
	
	public float Inaccuracy {
		get {
			return _Inaccuracy;
		}
		
		private set {
			_Inaccuracy = value;
		}
	}
	
	public void SetInaccuracy(float inaccuracy) {
		if(IsDead)
			return;
		
		Inaccuracy = inaccuracy;
	}
	
	float GetBulletForce(GameObject bullet) {
		Rigidbody body = (Rigidbody)bullet.GetComponent(typeof(Rigidbody));
		// Used as an impulse, mass × speed changes the shell's velocity by exactly MuzzleSpeed ×
		// MuzzleSlowDown, e.g. 700 m/s at slow-down 1, whatever the mass.
		return MuzzleSpeed * MuzzleSlowDown * body.mass;
	}
	
	float GetBulletTorque(GameObject bullet) {
		Rigidbody body = (Rigidbody)bullet.GetComponent(typeof(Rigidbody));
		
		// Gives revolutions per second: at 700 m/s with twist 20 and caliber 0.07 m the shell
		// turns once per 1.4 m, giving 500 rev/s.
		float rps = MuzzleSpeed * MuzzleSlowDown / (RiflingTwist * BarrelCaliber);
		
		float radius = bullet.GetComponent<CapsuleCollider>().radius;
		
		// π·m·r²·rps equals the angular momentum of a solid cylinder (inertia ½·m·r²) spinning at
		// 2π·rps rad/s, with the radius taken from the bullet's CapsuleCollider.
		return rps * Mathf.PI * body.mass * radius * radius;
	}
	
	public float? StrikingRange {
		get {
			return AimController.StrikingDistance;
		}
	}
	
	IBulletInfo BulletInfo {
		get {
			return BulletPrefab.GetComponent<IBulletInfo>();
		}
	}
	
	public float DamageAmount {
		get {
			return BulletInfo.DamageAmount;
		}
	}
	
	public float? DamageRange {
		get {
			return BulletInfo.DamageRange;
		}
	}
	
	public float? FireRPM {
		get {
			// Shots per minute come from the reload time alone, so ReloadTime 3 gives 20, and the
			// fixed timestep floor keeps a zero reload time from dividing by zero.
			return 60f / Mathf.Max(ReloadTime, Time.fixedDeltaTime);
		}
	}
	
	public float? BurstInterval {
		get {
			return BurstInfo.BurstInterval;
		}
	}
	
	public int? BurstLength {
		get {
			return BurstInfo.BurstLength;
		}
	}	
	
	public int? AmmoCapacity {
		get {
			IAmmoController controller = AmmoController;
			// Reports null capacity, and unlimited resupply below, when no ammo controller is
			// attached.
			return controller != null ? controller.AmmoCapacity : (int?)null;
		}
	}
	
	public bool AmmoResupply {
		get {
			IAmmoController controller = AmmoController;
			return controller != null ? controller.CanSupply : true;
		}
	}
	
	public float? HorizontalTurnSpeed {
		get {
			ICannonTurnController controller = CannonTurnController;
			return controller != null ? controller.TurnSpeed : (float?)null;
		}
	}
	
	public float? VerticalTurnSpeed {
		get {
			ICannonVerticalTurnController controller = CannonVerticalTurnController;
			return controller != null ? controller.TurnSpeed : (float?)null;
		}
	}
	
	public ArmourPiercingIdent? ArmourPiercing_ {
		get {
			return BulletInfo.ArmourPiercing_;
		}
	}
	
	void DoFire() {
		// A due entry produces no bullet if the owner has died or any burst controller refuses at
		// release time.
		if(this.gameObject == null || IsDead)
			return;
		
		foreach(IFireBurstController controller in BurstControllers) {
			if(!controller.CanFire()) 
				return;
		}
		
		GameObject bullet = (GameObject)Instantiate(
			BulletPrefab,
			BarrelPosition,
			BarrelRotation * BulletPrefab.transform.rotation
		);
		
		Rigidbody bulletBody = (Rigidbody)bullet.GetComponent(typeof(Rigidbody));
		
		Vector3 direction = BarrelDirection;
		
		// Each damage component on the new bullet gets its amount rewritten through BonusManager
		// before launch.
		IAddDamageController[] controllers = bullet.GetComponents<IAddDamageController>();
		foreach(IAddDamageController controller in controllers) {
			float damage = BonusManager.Instance.GetFireBonus(this.gameObject, controller.DamageAmount);
			controller.SetDamageAmount(damage);
		}
		
		// Pitch and yaw are each drawn from ±Inaccuracy/2 degrees, so Inaccuracy 3 spreads shots
		// up to 1.5° either side of the barrel.
		Quaternion deviation = Quaternion.Euler(Random.Range(-Inaccuracy/2f, Inaccuracy/2f), Random.Range(-Inaccuracy/2f, Inaccuracy/2f), 0f);
		direction = (BarrelRotation * deviation * Vector3.forward).normalized;
		float force = GetBulletForce(bullet);
		float torque = GetBulletTorque(bullet);
		
		// Raises the angular speed cap so the rifling spin from the torque impulse is not clipped
		// by the default limit.
		bulletBody.maxAngularVelocity = 12566.371f;
		bulletBody.AddForce(direction * force, ForceMode.Impulse);
		bulletBody.AddTorque(direction * torque, ForceMode.Impulse);
		
		// Marks the firing object as the shell's origin, adding the component when the prefab
		// lacks it.
		BulletOrigin origin = bullet.GetComponent<BulletOrigin>();
		if(origin == null)
			origin = bullet.AddComponent<BulletOrigin>() as BulletOrigin;
		origin.Origin = this.gameObject;
		
		// The recoil impulse is the launch impulse reversed and applied at the barrel, so it also
		// twists the carrier body when the barrel is off its centre of mass.
		float recoilForce = -force;
		if(Rigidbody != null) {
			Rigidbody.AddForceAtPosition(direction * recoilForce, BarrelPosition, ForceMode.Impulse);
		}
		
		foreach(IFireListener listener in FireListeners) {
			listener.OnFire(bullet);
		}
	}
	
	public void Fire() {
		// Ammo is spent and Reload reset now, while the bullet itself appears only when the queue
		// entry falls due.
		if(IsReady && !IsDead) {
			IAmmoController controller = AmmoController;
			if(controller == null || controller.UseAmmo()) {
				Reload = 0f;
				FireQueue.Enqueue(Time.time + FireDelay);
			}
		}
	}
	
	void UpdateFireQueue() {
		// Releases every entry that is due, with 1 ms tolerance, so several can leave in one tick
		// after a long frame.
		while(FireQueue.Count > 0 && FireQueue.Peek() <= Time.time + 0.001f) {
			FireQueue.Dequeue();
			DoFire();
		}
	}
	
	void DoUpdate() {
		if(IsDead)
			return;
		
		UpdateReload();
		UpdateFireQueue();
	}
	
	void FixedUpdate() {
		if(UseFixedUpdate)
			DoUpdate();
	}
	
	void Update() {
		if(!UseFixedUpdate)
			DoUpdate();
	}
	
	void Start() {
		// Starts each weapon at a random point between its serialized Reload and 1, so identical
		// weapons do not come off reload together.
		Reload = Random.Range(Reload, 1f);
	}
	
	void Awake() {
		// Unity runs Awake before Start and the update callbacks, so the queue exists before Fire
		// or UpdateFireQueue can use it.
		ComponentReference.Init(this);	
		FireQueue = new Queue<float>();
	}
	
	public void CeaseFire() {
	}
}
