/*
 * Runs a continuous flame weapon with no projectiles. Fire spends ammo, resets Reload and switches
 * firing on. While firing, each tick burns fuel, refreshes a cached list of flammable targets
 * inside a capsule along the barrel, and ignites them at a fixed interval. CeaseFire only
 * schedules the stop, so firing lasts at least MinFireDuration longer and a Fire call in between
 * cancels the stop. The tick runs in FixedUpdate or Update depending on GameSpeedManager's
 * SuperSpeed, and death routes through CeaseFire.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlamethrowerFireController : MonoBehaviour, IFlamethrowerFireController, IWeaponInfo, IDeathListener, ITurretFireController, IFireController {

	public bool HideInfo {get{return false;}}
	
	private bool UseFixedUpdate {
		get{ return GameSpeedManager.Instance.SuperSpeed;}
	}
	
	private float TimeDelta {
		get{ return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; }
	}
	
	public GameObject Cannon;
	
	public float ReloadTime = 3f;
	
	private float Reload;
	
	public Vector3 _BarrelPosition = new Vector3(0, 0, 0);
	public Vector3 _BarrelRotation = new Vector3(0, 0, 0);
	
	[ComponentReferenceList]
	IFireBurstController[] BurstControllers;
	
	[ComponentReference]
	IDeathController DeathController;
	
	[ComponentReferenceList]
	IFireListener[] FireListeners;
	
	/// <summary>
	/// Set by CeaseFire and cleared by Fire or by the stop in UpdateFiring.
	/// </summary>
	public bool PendingCease;
	
	public bool _IsFiring;
	
	public ArmourPiercingIdent Piercing = ArmourPiercingIdent.STANDARD;
	
	public float _DamageAmount = 100f;
	
	public float DamageDuration = 3f;
	
	public float MinFireDuration = 1f;
	/// <summary>
	/// The earliest time a pending cease may stop the flame, and -1 until the first CeaseFire.
	/// </summary>
	float FireUntil = -1f;
	
	public float DamageRadius = 4f;
	public float _DamageRange = 20f;
	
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
	
	[ComponentReference]
	IFuelController FuelController;
		
	/// <summary>
	/// Targets from the last detection pass, reused until the next one.
	/// </summary>
	IFlammable[] FlammableTargets;
	float LastTargetDetection = -1f;
	public float TargetDetectionInterval = 0.5f;
	
	public float IgniteInterval = 0.2f;
	float LastIgniteTime = -1f;
	
	void OnDrawGizmosSelected() {
		Vector3 dir = BarrelDirection;
		Vector3 p1 = BarrelPosition;
		Vector3 p2 = p1 + dir * 5f;
		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p2 + BarrelRotation * Quaternion.Euler(new Vector3(0, 150f, 0)) * Vector3.forward * 1.2f);
		Gizmos.DrawLine(p2, p2 + BarrelRotation * Quaternion.Euler(new Vector3(0, -150f, 0)) * Vector3.forward * 1.2f);
		
		// The capsule matches the volume that UpdateTargetDetection checks.
		DebugExtension.DrawCapsule(p1, p1 + dir * _DamageRange, DamageRadius);
	}
	
	bool CanReload {
		get {
			IAmmoController controller = AmmoController;
			return controller == null || controller.HasAmmo;
		}
	}
	
	void UpdateReload() {
		if(!CanReload)
			return;
		
		// Reload gains TimeDelta / ReloadTime per tick and is snapped to 1 once past 0.99.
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
			
			foreach(IFireBurstController controller in BurstControllers) {
				ready = ready && controller.CanFire();
			}
			return ready;
		}
	}
	
	public bool IsFiring {
		get {
			// A dead owner reports not firing even while _IsFiring is still set.
			return !DeathController.IsDead && _IsFiring;
		}
		
		private set {
			_IsFiring = value;
		}
	}
	
	public Vector3 BarrelPosition {
		get{ return Cannon.transform.TransformPoint(_BarrelPosition); }
	}
	
	Quaternion BarrelRotation {
		get { return Quaternion.Euler(_BarrelRotation) * Cannon.transform.rotation; }
	}
	
	public Vector3 BarrelDirection {
		get{ return BarrelRotation * Vector3.forward; }
	}
	
	public float? StrikingRange {
		get {
			return AimController.StrikingDistance;
		}
	}	
	
	public float DamageAmount {
		get {
			return _DamageAmount;
		}
	}
	
	public float? DamageRange {
		get {
			return _DamageRange;
		}
	}
	
	public float? FireRPM {
		get {
			// Flame fire is continuous, so no rate is reported.
			return null;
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
			return Piercing;
		}
	}
	
	public void Fire() {
		if(IsReady && !DeathController.IsDead) {
			IAmmoController controller = AmmoController;
			if(controller == null || controller.UseAmmo()) {
				IsFiring = true;
				// Firing again cancels a pending cease, which keeps the flame on.
				PendingCease = false;
				Reload = 0f;
				for(int i=0; i<FireListeners.Length; ++i) {
					IFireListener listener = FireListeners[i];
					// Listeners get null because no bullet object exists.
					listener.OnFire(null);
				}
			}
		}
	}
	
	void UpdateTargetDetection() {
		// LastTargetDetection starts at -1, so the first firing tick always detects before the
		// ignite loop reads FlammableTargets.
		if(Time.time - LastTargetDetection > TargetDetectionInterval) {
			LastTargetDetection = Time.time;
			
			Collider[] colliders = Physics.OverlapCapsule(BarrelPosition, BarrelPosition + BarrelDirection * _DamageRange, DamageRadius);
			
			List<IFlammable> flammables = new List<IFlammable>();
			
			List<GameObject> processed = new List<GameObject>();
			GameObject parent = transform.root.gameObject;
			
			foreach(Collider col in colliders) {
				GameObject root = col.gameObject.transform.root.gameObject;
				// Each root counts once, from the first of its colliders that has IFlammable
				// components, and the weapon's own root is skipped. Roots whose earlier colliders
				// had none stay eligible.
				if(processed.Contains(root) || root == parent)
					continue;
				IFlammable[] cols = col.gameObject.GetComponents<IFlammable>();
				if(cols.Length > 0) {
					processed.Add(root);
					flammables.AddRange(cols);
				}
			}
			
			FlammableTargets = flammables.ToArray();
		}
	}
	
	void UpdateFiring() {
		// With MinFireDuration 1 and CeaseFire at 10 s, the flame stops on the first tick after 11
		// s and listeners get OnCeaseFire.
		if(IsFiring && PendingCease && Time.time > FireUntil) {
			IsFiring = false;
			PendingCease = false;
			for(int i=0; i<FireListeners.Length; ++i) {
				IFireListener listener = FireListeners[i];
				listener.OnCeaseFire();
			}
		} 
		
		if(!IsFiring) {
			return;
		}
		
		if(FuelController != null) {
			FuelController.UseFuel(IsFiring);
		}
		
		UpdateTargetDetection();
		
		// Targets are ignited every IgniteInterval seconds rather than every tick, each receiving
		// the full DamageAmount and piercing type.
		if(Time.time - LastIgniteTime > IgniteInterval) {
			LastIgniteTime = Time.time;
			foreach(IFlammable flammable in FlammableTargets) {
				flammable.Ignite(gameObject, DamageAmount, Piercing);
			}
		}
	}
	
	void DoUpdate() {
		if(DeathController.IsDead)
			return;
		
		UpdateReload();
		UpdateFiring();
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
		// A random start staggers the first ready time between flame weapons.
		Reload = Random.Range(0f, 1f);
	}	
	
	void Awake() {
		ComponentReference.Init(this);	
	}
	
	public void CeaseFire() {
		// Repeated calls while a stop is pending do not push FireUntil later, which matters
		// because the steering code calls this on every non-firing step.
		if(!IsFiring || PendingCease)
			return;
		
		PendingCease = true;
		FireUntil = Time.time + MinFireDuration;
	}
	
	void IDeathListener.OnDeath() {
		CeaseFire();
	}
}
