/*
 * Turns a cannon's aim settings into per-step turn rates and fire commands. Setters pick a mode
 * per axis by flipping the Use flags and resetting competing values. Horizontally the mode is a
 * constant rate, a target direction or a target position, and vertically a constant rate, a target
 * angle or a target distance, with a target position driving both axes. Each FixedUpdate, unless
 * the owner is dead, UpdateCannonFire acts on FireMode first. UpdateCannonTurn then turns aim
 * errors from the aim controller into values clamped to [-1, 1] for the turn controllers.
 */
using UnityEngine;

public class CannonSteeringController : MonoBehaviour, ICannonSteeringController {
	
	[ComponentReference]
	ICannonFireController CannonFireController;
	
	[ComponentReference]
	ITurretFireController TurretFireController;	
	
	[ComponentReference]
	IFireController FireController;
	
	[ComponentReference]
	ICannonAimController CannonAimController;
	
	[ComponentReference]
	ICannonTurnController CannonTurnController;
	
	[ComponentReference]
	ICannonVerticalTurnController CannonVerticalTurnController;
	
	[ComponentReference]
	IDeathController DeathController;
	
	public float ConstantTurn;
	
	public float ConstantVerticalTurn;
	
	public FireMode FireMode;
	
	public bool IsParabolic;
	
	public bool UseTargetDirection;
	public bool UseTargetPosition;	
	
	public bool UseTargetVerticalAngle;
	public bool UseTargetDistance;	
	public bool IsLocalTargetDirection;
	
	public Vector3 TargetDirection = new Vector3(1, 0, 0);
	public Vector3 TargetPosition = new Vector3(0, 0, 0);
	
	public float TargetVerticalAngle;
	public float TargetDistance;
	
	public float TurnFalloff = 1f;
	public float VerticalTurnFalloff = 1f;
	
	public Vector3 CannonDirection {
		get {
			return CannonTurnController.CannonDirection;
		}
	}
	
	public Vector3 LocalCannonDirection {
		get {
			// Projects the barrel onto this object's local horizontal plane, so a barrel pointing
			// straight up or down leaves a zero vector after normalizing.
			Vector3 localCannonDirection = gameObject.transform.InverseTransformDirection(CannonDirection);
			localCannonDirection.y = 0;
			return localCannonDirection.normalized;
		}
	}
	
	public float CannonVerticalAngle {
		get {
			ICannonVerticalTurnController controller = CannonVerticalTurnController;
			return controller == null ? 0f: controller.CannonVerticalAngle;
		}
	}
	
	public bool CannonReady {
		get {
			return FireController.IsReady;
		}
	}
	
	public void SetFireMode(FireMode fireMode) {
		this.FireMode = fireMode;
	}
	
	public void SetConstantTurn(float turn) {
		UseTargetDirection = false;
		UseTargetPosition = false;
		ConstantTurn = turn;
	}
	
	public void SetConstantVerticalTurn(float turn) {
		UseTargetPosition = false;
		UseTargetDistance = false;
		UseTargetVerticalAngle = false;
		ConstantVerticalTurn = turn;
	}
	
	public void SetTargetDirection(Vector3 direction) {
		ConstantTurn = 0f;
		UseTargetDirection = true;
		UseTargetPosition = false;
		TargetDirection = direction.normalized;
		// A world direction carries no range, so aiming uses a point half the striking distance
		// ahead.
		TargetDistance = CannonAimController.StrikingDistance / 2f;
		IsLocalTargetDirection = false;
	}
	
	public void SetLocalTargetDirection(Vector3 direction) {
		ConstantTurn = 0f;
		UseTargetDirection = true;
		UseTargetPosition = false;
		TargetDirection = direction.normalized;	
		IsLocalTargetDirection = true;
	}	
	
	public void SetTargetPosition(Vector3 position) {
		ConstantTurn = 0f;
		UseTargetDirection =  false;
		UseTargetVerticalAngle = false;
		UseTargetDistance = false;
		UseTargetPosition =  true;
		TargetPosition = position;
		// Direction, angle and distance are cleared here and recomputed from TargetPosition on
		// every step.
		TargetDirection = new Vector3(1, 0, 0);
		TargetVerticalAngle = 0f;
		TargetDistance = 0f;
		IsLocalTargetDirection = false;
	}
	
	public void SetTargetVerticalAngle(float angle) {
		ConstantVerticalTurn = 0f;
		UseTargetVerticalAngle = true;
		UseTargetPosition = false;
		UseTargetDistance = false;
		TargetVerticalAngle = angle;
	}
	
	public void SetTargetDistance(float distance) {
		ConstantVerticalTurn = 0f;
		UseTargetVerticalAngle = false;
		UseTargetPosition = false;
		UseTargetDistance = true;
		TargetDistance = distance;
		TargetVerticalAngle = 0f;
	}
	
	public bool IsTargetVisible(Vector3 position) {
		// The aim controller must also implement IAimController, otherwise the cast throws
		// InvalidCastException.
		return ((IAimController)CannonAimController).IsTargetVisible(position);
	}
	
	public bool IsTargetVisible(GameObject target) {
		return ((IAimController)CannonAimController).IsTargetVisible(target);
	}
	
	void UpdateCannonFire() {
		bool doFire = 
			(FireMode == FireMode.SingleFire || FireMode == FireMode.ContinuoutFire);
		
		// SingleFire fires once when ready and drops to HoldFire, and ContinuoutFire fires on each
		// ready step. Every other mode calls CeaseFire on each step.
		if(doFire && FireController.IsReady) {
			FireController.Fire();
			if(FireMode == FireMode.SingleFire)
				FireMode = FireMode.HoldFire;
		}
		
		if(!doFire)
			FireController.CeaseFire();
	}
	
	void UpdateConstantTurn() {
		ICannonTurnController controller = CannonTurnController;
		if(controller != null)
			controller.SetCannonTurn(ConstantTurn);
	}
	
	void UpdateTargetDirection() {
		Vector3 dir = TargetDirection.normalized;
		if(IsLocalTargetDirection)
			dir = gameObject.transform.TransformDirection (dir);
		
		ITurretFireController controller = TurretFireController;
		
		// A distance below 0.01, for example after SetLocalTargetDirection, is replaced by half
		// the striking distance.
		if(TargetDistance < 0.01f) {
			TargetDistance = CannonAimController.StrikingDistance / 2f;
		}
		
		Vector3 target = controller.BarrelPosition + dir * TargetDistance;
		
		float correction = CannonAimController.GetAngleCorrection(target);
		
		// Falloff scales the error into a turn rate: an error of 5 with TurnFalloff 10 gives 0.5,
		// while with falloff 1 it clamps to full speed 1.
		correction /= TurnFalloff;
		correction = Mathf.Max(-1f, Mathf.Min(1f, correction));
		
		ConstantTurn = correction;
		UpdateConstantTurn();
		
		// Parabolic cannons get their elevation from UpdateTargetDistance instead, so only
		// direct-fire cannons aim vertically at the point here.
		if(!IsParabolic) {
			float verticalCorrection = CannonAimController.GetVerticalAngleCorrection(target);
			
			verticalCorrection /= VerticalTurnFalloff;
			verticalCorrection = Mathf.Max(-1f, Mathf.Min(1f, verticalCorrection));
			
			ConstantVerticalTurn = verticalCorrection;
			UpdateConstantVerticalTurn();
		}
	}
	
	void UpdateConstantVerticalTurn() {
		ICannonVerticalTurnController controller = CannonVerticalTurnController;
		if(controller != null)
			controller.SetCannonVerticalTurn(ConstantVerticalTurn);
	}
	
	void UpdateTargetVerticalAngle() {
		IFireController controller = FireController;
		
		float barrelAngle = CannonVerticalTurnController.CannonVerticalAngle;
		// For example, target 10 and barrel 4 give 6, which clamps to 1 at falloff 1 but becomes
		// 0.3 at falloff 20.
		float angleCorrection = TargetVerticalAngle - barrelAngle;
		
		angleCorrection /= VerticalTurnFalloff;	
		angleCorrection = Mathf.Max(-1f, Mathf.Min(1f, angleCorrection));
		
		ConstantVerticalTurn = angleCorrection;
		UpdateConstantVerticalTurn();
	}
	
	void UpdateTargetDistance() {
		Vector3 dir = TargetDirection.normalized;
		
		// TargetDirection is used here as a world direction.
		Vector3 target = TurretFireController.BarrelPosition + dir * TargetDistance;
		
		if(CannonFireController != null) {
			// Scales shell speed for the range through MuzzleSlowDown, which needs the fire
			// controller to be the cannon kind.
			float slowDown = CannonAimController.GetMuzzleSlowDown(target);
			CannonFireController.MuzzleSlowDown = slowDown;
		}
		
		float verticalCorrection = CannonAimController.GetVerticalAngleCorrection(target);
			
		verticalCorrection /= TurnFalloff;
		verticalCorrection = Mathf.Max(-1f, Mathf.Min(1f, verticalCorrection));
		
		ConstantVerticalTurn = verticalCorrection;
		UpdateConstantVerticalTurn();
	}
	
	void UpdateTargetPosition() {
		// Direction and distance are measured from the barrel rather than this object's origin,
		// and overwrite earlier values on each step.
		TargetDirection = TargetPosition - TurretFireController.BarrelPosition;
		TargetDirection.Normalize();
		IsLocalTargetDirection = false;
		TargetDistance = Vector3.Distance(TurretFireController.BarrelPosition, TargetPosition);
		
		UpdateTargetDirection();
		
		// For parabolic cannons, spread may be set from range, and then elevation and shell speed
		// are set by UpdateTargetDistance.
		if(IsParabolic && CannonFireController != null) {
			if(CannonAimController.HasDistanceInaccuracy) {
				float inaccuracy = CannonAimController.GetInaccuracy(TargetDistance);
				CannonFireController.SetInaccuracy(inaccuracy);
			}
			
			UpdateTargetDistance();
		}
	}
	
	void UpdateCannonTurn() {
		// A target position controls both axes, and otherwise the horizontal and vertical modes
		// are chosen separately.
		if(UseTargetPosition) {
			UpdateTargetPosition();
		} else {
			
			if(UseTargetDirection) {
				UpdateTargetDirection();
			} else {
				UpdateConstantTurn();
			}
			
			if(UseTargetDistance) {
				UpdateTargetDistance();
			} else if(UseTargetVerticalAngle) {
				UpdateTargetVerticalAngle();
			} else {
				UpdateConstantVerticalTurn();
			}
			
		}
	}
	
	bool IsDead {
		get { return DeathController.IsDead; }
	}
	
	void DoUpdate() {
		if(IsDead)
			return;
		
		UpdateCannonFire();
		UpdateCannonTurn();
	}
		
	void FixedUpdate() {
		// Steering runs on the fixed step only, unlike the fire controllers, which switch with
		// game speed.
		DoUpdate();
	}
	
	void Awake() {
		ComponentReference.Init(this);	
	}
}
