/*
 * Runs a ground-attack dive as a nested state machine: circle away from the target, come back
 * toward it at dive altitude, dive at a point just above it, then pull up and climb. OnRegister
 * gives each nested state the shared GameObject, the target selection and a back-reference to this
 * object, so it has to run before any of them update. The four Should methods compare horizontal
 * distance, heading angle and altitude with the settings kept here and in the nested states, and
 * the machine uses them as the transitions between the steps.
 */
using UnityEngine;
using System;

[Serializable]
public class FighterDive : IntelligenceStateBase
{
	[Serializable]
	public class CircleAwayState : IntelligenceStateBase
	{
		/// <summary>
		/// Seconds of the current velocity added to the plane's position before the side to fly out
		/// to is chosen.
		/// </summary>
		public float CircleAwayForesight = 4;
		public float CircleAwayDistance = 180;
		
		public ITargetSelectionState TargetSelectionState { get; set; }
		public FighterDive FighterDive { get; set; }
		
		/// <summary>
		/// GetComponent runs on every access, which is why the update methods copy the result into
		/// a local.
		/// </summary>
		private IPlaneController PlaneController
		{ get { return GameObject.GetComponent<IPlaneController> (); } }
		
		private IPlaneSteeringController SteeringController
		{ get { return GameObject.GetComponent<IPlaneSteeringController>(); } }
		
		protected override void OnFixedUpdateState()
		{
			ITargetSelectionState targetability = TargetSelectionState;
			IPlaneController plane = PlaneController;
			Vector3? targetPos = targetability.GetCurrentTargetPosition();
			// With no target, below 80% of DiveAltitude or under 70% of cruise speed, the plane
			// restores height and speed instead of turning away.
			if (targetPos == null ||
			    plane.Altitude < 0.8f * FighterDive.DiveAltitude ||
			    plane.Speed < 0.7f * plane.CruiseSpeed) {
				SteeringController.SetConstantTurn (0);
				SteeringController.SetTargetAltitude (FighterDive.DiveAltitude, false);
				SteeringController.SetTargetSpeed (plane.CruiseSpeed);
				return;
			}
			Rigidbody rigidbody = GameObject.GetComponent<Rigidbody>();
			// Horizontal direction from the target to where the plane will be in
			// CircleAwayForesight seconds. Example: target at the origin, plane at x=100 moving 50
			// along z, so it is predicted at (100, 200). The direction is about (0.45, 0, 0.89),
			// and with the default distance the goal is about (161, cruise altitude, 322).
			Vector3 circleAwayPos = (GameObject.transform.position
			                         + rigidbody.velocity * CircleAwayForesight // Go Somewhat here
			                         - targetPos.Value);
			circleAwayPos.y = 0;
			circleAwayPos.Normalize ();
			// The doubled distance lies beyond the CircleAwayDistance radius that ShouldApproach
			// tests, so the plane crosses that radius on the way out.
			circleAwayPos = targetPos.Value + circleAwayPos * CircleAwayDistance * 2;
			circleAwayPos.y = plane.CruiseAltitude;
			SteeringController.SetTargetPosition(circleAwayPos, true, Vector3.zero);
		}
	}
	
	[Serializable]
	public class ApproachState : IntelligenceStateBase
	{
		public ITargetSelectionState TargetSelectionState { get; set; }
		public FighterDive FighterDive { get; set; }
		
		private IPlaneController PlaneController
		{ get { return GameObject.GetComponent<IPlaneController> (); } }
		
		private IPlaneSteeringController SteeringController
		{ get { return GameObject.GetComponent<IPlaneSteeringController>(); } }
		
		protected override void OnFixedUpdateState()
		{
			ITargetSelectionState targeting = TargetSelectionState;
			Vector3? targetPos = targeting.GetCurrentTargetPosition();
			if (targetPos == null) {
				return;
			}
			Vector3 projectedTargetPos = targetPos.Value;
			projectedTargetPos.y = FighterDive.DiveAltitude;
			SteeringController.SetTargetPosition(projectedTargetPos, true, Vector3.zero);
		}
	}
	
	[Serializable]
	public class DoDiveState : IntelligenceStateBase
	{
		public ITargetSelectionState TargetSelectionState { get; set; }
		
		public float HoverAltitude = 30;
		
		private IPlaneSteeringController SteeringController
		{ get { return GameObject.GetComponent<IPlaneSteeringController>(); } }
		
		protected override void OnFixedUpdateState()
		{
			ITargetSelectionState targeting = TargetSelectionState;
			IPlaneSteeringController steering = SteeringController;
			Vector3? targetPos = targeting.GetCurrentTargetPosition();
			if (targetPos == null) {
				return;
			}
			Vector3 projectedTargetPos = targetPos.Value;
			projectedTargetPos.y += HoverAltitude;
			Vector3 targetDirection = projectedTargetPos - GameObject.transform.position;
			steering.SetTargetDirection(targetDirection);
		}
	}
	
	[Serializable]
	public class RecoverState : IntelligenceStateBase
	{
		public FighterDive FighterDive { get; set; }
		
		/// <summary>
		/// ShouldRecover breaks off the dive below this altitude.
		/// </summary>
		public float RecoverAltitude = 60;
		
		private IPlaneSteeringController SteeringController
		{ get { return GameObject.GetComponent<IPlaneSteeringController>(); } }
		
		private IPlaneController PlaneController
		{ get { return GameObject.GetComponent<IPlaneController> (); } }
		
		/// <summary>
		/// Orders are set once on entry and this state has no per-tick update: level flight, climb
		/// to DiveAltitude, cruise speed.
		/// </summary>
		protected override void OnEnter()
		{
			IPlaneSteeringController steering = SteeringController;
			IPlaneController plane = PlaneController;
			steering.SetConstantTurn(0);
			steering.SetTargetAltitude (FighterDive.DiveAltitude, false);
			steering.SetTargetSpeed (plane.CruiseSpeed);
		}
	}
	
	public CircleAwayState CircleAway;
	public ApproachState Approach;
	public DoDiveState DoDive;
	public RecoverState Recover;
	
	/// <summary>
	/// Must be set before OnRegister copies it into CircleAway, Approach and DoDive.
	/// </summary>
	public ITargetSelectionState TargetSelectionState { get; set; }
	
	public float DiveAltitude = 80;
	
	/// <summary>
	/// Heights are zeroed so only ground distance counts. It is true once that distance exceeds
	/// CircleAwayDistance, and false with no target.
	/// </summary>
	private bool ShouldApproach()
	{
		ITargetSelectionState targetability = TargetSelectionState;
		Vector3? targetPos = targetability.GetCurrentTargetPosition();
		if (targetPos == null) {
			return false;
		}
		targetPos = new Vector3 (targetPos.Value.x, 0, targetPos.Value.z);
		Vector3 playerPos = new Vector3 (GameObject.transform.position.x, 0, GameObject.transform.position.z);
		return Vector3.Distance(targetPos.Value, playerPos) > CircleAway.CircleAwayDistance;
	}
	
	private IPlaneController PlaneController
	{ get { return GameObject.GetComponent<IPlaneController> (); } }
	
	/// <summary>
	/// True when the target lies within 30 degrees of the nose's horizontal heading and the plane
	/// is at least 90% of DiveAltitude high, for example 72 with the default 80.
	/// </summary>
	private bool ShouldDive()
	{
		IPlaneController plane = PlaneController;
		ITargetSelectionState targetability = TargetSelectionState;
		Vector3? targetPos = targetability.GetCurrentTargetPosition();
		if (targetPos == null) {
			return false;
		}
		targetPos = new Vector3 (targetPos.Value.x, 0, targetPos.Value.z);
		Vector3 playerPos = new Vector3 (GameObject.transform.position.x, 0, GameObject.transform.position.z);
		Vector3 forward = new Vector3 (GameObject.transform.forward.x, 0, GameObject.transform.forward.z);
		float angle = Vector3.Angle(forward, targetPos.Value - playerPos);
		return angle < 30 && plane.Altitude >= DiveAltitude * 0.9f;
	}
	
	/// <summary>
	/// Returns true at once when no target position exists. Otherwise it is true only while DoDive
	/// is active and one of these holds: the target object is gone, the plane is below
	/// RecoverAltitude, or the target is more than 70 degrees off the horizontal heading.
	/// </summary>
	private bool ShouldRecover()
	{
		IPlaneController plane = PlaneController;
		ITargetSelectionState targetability = TargetSelectionState;
		Vector3? targetPos = targetability.GetCurrentTargetPosition();
		if (targetPos == null) {
			return true;
		}
		targetPos = new Vector3 (targetPos.Value.x, 0, targetPos.Value.z);
		Vector3 playerPos = new Vector3 (GameObject.transform.position.x, 0, GameObject.transform.position.z);
		Vector3 forward = new Vector3 (GameObject.transform.forward.x, 0, GameObject.transform.forward.z);
		float angle = Vector3.Angle (forward, targetPos.Value - playerPos);
		return DoDive.Active
			&& (TargetSelectionState.GetCurrentTarget() == null
			    || plane.Altitude < Recover.RecoverAltitude
			    || angle > 70);
	}
	
	/// <summary>
	/// False while diving. With no target, or while recovering, it waits for the climb to reach 80%
	/// of cruise altitude. Otherwise it is true when the plane comes within half of
	/// CircleAwayDistance of the target horizontally, under 90 with the default 180. The gap to the
	/// 180 used by ShouldApproach keeps the two from flipping back and forth.
	/// </summary>
	private bool ShouldCircleAway()
	{
		ITargetSelectionState targeting = TargetSelectionState;
		IPlaneController plane = PlaneController;
		if (DoDive.Active) {
			return false;
		}
		Vector3? targetPos = targeting.GetCurrentTargetPosition();
		if (targetPos == null || Recover.Active) {
			return (plane.Altitude >= plane.CruiseAltitude * 0.8f);
		}
		targetPos = new Vector3 (targetPos.Value.x, 0, targetPos.Value.z);
		Vector3 playerPos = new Vector3 (GameObject.transform.position.x, 0, GameObject.transform.position.z);
		return Vector3.Distance (targetPos.Value, playerPos)
			< CircleAway.CircleAwayDistance * 0.5f;
	}
	
	/// <summary>
	/// Each nested state is wired before it is registered, since it reads GameObject and its
	/// references when it runs. CircleAway is the one registered with true.
	/// </summary>
	protected override void OnRegister()
	{
		CircleAway.GameObject = GameObject;
		CircleAway.TargetSelectionState = TargetSelectionState;
		CircleAway.FighterDive = this;
		Machine.RegisterState (this, CircleAway, true, 0);
		
		Approach.GameObject = GameObject;
		Approach.TargetSelectionState = TargetSelectionState;
		Approach.FighterDive = this;
		Machine.RegisterState (this, Approach, false, 0);
		
		DoDive.GameObject = GameObject;
		DoDive.TargetSelectionState = TargetSelectionState;
		Machine.RegisterState (this, DoDive, false, 0);
		
		Recover.GameObject = GameObject;
		Recover.FighterDive = this;
		Machine.RegisterState (this, Recover, false, 0);
		
		// The steps form the cycle CircleAway, Approach, DoDive, Recover and back to CircleAway.
		Machine.RegisterTransition (CircleAway, Approach, ShouldApproach);
		
		Machine.RegisterTransition (Approach, DoDive, ShouldDive);
		
		Machine.RegisterTransition (DoDive, Recover, ShouldRecover);
		
		Machine.RegisterTransition (Recover, CircleAway, ShouldCircleAway);
		
		Machine.RegisterTransition (DoDive, CircleAway, ShouldCircleAway);
		
		Machine.RegisterTransition (Approach, CircleAway, ShouldCircleAway);
	}
}
