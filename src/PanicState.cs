/*
 * Makes the vehicle back away: on entry it records the time, stops turning and sets full reverse
 * speed. PanicFinished turns true once PanicDuration seconds have passed since entry, and
 * StartTime goes back to -1 on exit.
 */
using System;
using UnityEngine;

[Serializable]
public class PanicState : IntelligenceStateBase
{
	[ComponentReference]
	private ISteeringController SteeringController;
	[ComponentReference]
	private IVehicleController VehicleController;
	
	public float StartTime = -1.0f;
	public float PanicDuration = 8.0f;
	
	public PanicState()
	{
	}
	
	protected override void OnEnter()
	{
		StartTime = Time.time;
		SteeringController.SetConstantTurn(0.0f);
		SteeringController.SetTargetSpeed(-VehicleController.MaxSpeed);
	}
	
	protected override void OnExit()
	{
		StartTime = -1.0f;
	}
	
	protected override void OnRegister()
	{
		ComponentReference.Init(this);
	}
	
	public bool PanicFinished()
	{
		return Time.time > StartTime + PanicDuration;
	}
}
