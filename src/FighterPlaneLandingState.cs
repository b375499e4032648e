/*
 * Extends landing so that a plane parked near its respawn base starts a timed takeover of that
 * base and completes it once the timer runs out. TakeOverUntil holds the deadline and is reset to
 * -1 whenever no takeover is pending. The unit indicator shows the takeover while it runs. Leaving
 * the state clears the indicator and cancels an unfinished takeover.
 */
using UnityEngine;
using System;

[Serializable]
public class FighterPlaneLandingState : LandingState
{
	[ComponentReference]
	private IRespawnBase RespawnBase;
	
	[ComponentReference]
	private IPlaneController PlaneController;
	
	[ComponentReference]
	private IVehicleController VehicleController;
	
	[ComponentReference]
	private ITeamAssignment TeamAssignment;
	
	[ComponentReference]
	private IUnitIndicator UnitIndicator;
	
	public float TakeOverDistance = 30;
	private float TakeOverUntil = -1;
	public float TakeOverDuration = 4;
	
	private ILandingBase LandingBase
	{ get { return this.RespawnBase.BaseUnit.GetComponent<ILandingBase>(); } }
	
	private ITakeOverController TakeOverController
	{ get { return this.RespawnBase.BaseUnit.GetComponent<ITakeOverController>(); } }
	
	/// <summary>
	/// The plane intelligence reads this to keep the plane from taking off while the base can still
	/// be taken over.
	/// </summary>
	public bool IsTakingOver()
	{
		ITakeOverController takeOverController = TakeOverController;
		return Active
			&& takeOverController.CanTakeOver (GameObject, TeamAssignment);
	}
	
	protected override void OnFixedUpdateState()
	{
		base.OnFixedUpdateState ();
		bool taken = TakeOverController.IsTakingOver(GameObject);
		bool canTakeover = TakeOverController.CanTakeOver( GameObject, TeamAssignment);
		// Completes only after the deadline. Started at time 100 with the default 4 seconds, it
		// finishes on the first fixed update after 104. If TakeOverUntil is still -1, a running
		// takeover completes at once.
		if (Time.time > TakeOverUntil && taken) {
			TakeOverController.TakeOver(GameObject, TeamAssignment);
			UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, false);
		} else if (!taken) {
			if (!canTakeover) {
				TakeOverUntil = -1;
			} else {
				ITakeOverController takeOverController = TakeOverController;
				if (takeOverController != null
				    && takeOverController.CanTakeOver(GameObject, TeamAssignment)) {
					TakeOverUntil = -1;
					Vector3 basePos = RespawnBase.BaseUnit.transform.position;
					float baseDist = Vector3.Distance (basePos, GameObject.transform.position);
					// Starts only within TakeOverDistance of the base and with the plane nearly
					// stopped: under altitude 2 and under speed 3.
					if (baseDist < TakeOverDistance
					    && PlaneController.Altitude < 2
					    && VehicleController.Speed < 3) {
						TakeOverController.StartTakeOver(GameObject, TeamAssignment);
						UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, true);
						TakeOverUntil = Time.time + TakeOverDuration;
					}
				}
			}
		}
	}
	
	protected override void OnExit ()
	{
		base.OnExit ();
		UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, false);
		if (TakeOverController != null && TakeOverController.IsTakingOver(GameObject)) {
			TakeOverController.CancelTakeOver(GameObject);
		}
	}
	
	protected override void OnRegister()
	{
		base.OnRegister ();
		// Fills the [ComponentReference] fields after the base registration.
		ComponentReference.Init (this);
	}
}
