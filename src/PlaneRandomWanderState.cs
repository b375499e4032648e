/*
 * Keeps a plane wandering near its respawn point: each physics step it picks a new random target
 * when steering has no target position or is within 80 units of the current one.
 */
using System;
using UnityEngine;

[Serializable]
public class PlaneRandomWanderState : IntelligenceStateBase
{
	public float WanderDistance = 300;

	[ComponentReference] IPlaneSteeringController SteeringController;
	[ComponentReference] IRespawnBase RespawnBase;
	[ComponentReference] IPlaneController PlaneController;

	protected override void OnFixedUpdateState()
	{
		var needNewPosition = false;

		if (!SteeringController.UseTargetPosition)
		{
			needNewPosition = true;
		}

		var distance = Vector3.Distance(SteeringController.TargetPosition, GameObject.transform.position);
		if (distance < 80f) 
		{
			needNewPosition = true;
		}

		if (needNewPosition)
		{
			var basePosition = RespawnBase.RespawnPosition;
			// The target is uniform in a square of half-width WanderDistance around the respawn
			// position, at cruise altitude; with a base x of 100 and the default 300, x falls in
			// [-200, 400].
			var newTarget = new Vector3(UnityEngine.Random.Range(basePosition.x - WanderDistance, basePosition.x + WanderDistance),
			                            PlaneController.CruiseAltitude,
			                            UnityEngine.Random.Range(basePosition.z - WanderDistance, basePosition.z + WanderDistance));
			SteeringController.SetTargetPosition(newTarget);
		}
	}

	protected override void OnRegister ()
	{
		ComponentReference.Init(this);
	}
}
