/*
 * Gives the point a fighter should fly toward. The target's centre of mass is led by its velocity
 * over two times added together: the time to close to FollowDistance and a scaled bullet flight
 * time. The height is fixed at cruise altitude for targets beyond 300 and kept within
 * MaxAltitudeDifference of the target otherwise.
 */
using UnityEngine;
using System;

[Serializable]
public class PlaneFollowTargetSelectionState : TargetSelectionStateBase
{
	[ComponentReference]
	private IPlaneController PlaneController;
	
	[ComponentReference]
	private ICannonFireController CannonFireController;
	
	public float MaxFlyProjection = 2;
	
	public float MaxAltitudeDifference = 40;
	
	[UnityEngine.Serialization.FormerlySerializedAs("StrikingDistance")]
	public float FollowDistance = 200;
	
	public float FireProjection = 2;
	
	public override Vector3? GetTargetPosition (GameObject target)
	{
		if (target == null) {
			return null;
		}
		Vector3 targetPos = target.transform.position;
		Rigidbody targetRigidbody = target.GetComponent<Rigidbody> ();
		// Without a Rigidbody the raw transform position is returned with no lead.
		if (targetRigidbody != null) {
			
			targetPos = targetRigidbody.worldCenterOfMass;
			float distance = Vector3.Distance (targetPos, GameObject.transform.position);
			// Dividing CruiseSpeed by 3.6 treats it as km/h. Example: target 500 away,
			// FollowDistance 200, cruise 360 (100 per second) gives 3 s, capped to 2. The
			// remaining 200 at muzzle speed 400 takes 0.5 s, doubled by FireProjection, so the
			// lead is 3 s in total.
			float distanceBeforeFollowDistance = Mathf.Max (0.0f, distance - FollowDistance);
			float timeUntilFollowDistance = distanceBeforeFollowDistance / (
				PlaneController.CruiseSpeed / 3.6f);
			float flyProjection = Mathf.Min (timeUntilFollowDistance, MaxFlyProjection);
			float distanceInFollowDistance = Mathf.Max (0.0f, distance - distanceBeforeFollowDistance);
			float fireProjection = distanceInFollowDistance / CannonFireController.MuzzleSpeed;
			float followingProjection = flyProjection + fireProjection * FireProjection;
			targetPos += targetRigidbody.velocity * followingProjection;
			if (distance > 300) {
				targetPos = new Vector3 (targetPos.x, PlaneController.CruiseAltitude, targetPos.z);
			} else {
				targetPos = new Vector3 (targetPos.x,
				                         Mathf.Clamp (targetPos.y,
				                         	targetRigidbody.worldCenterOfMass.y - MaxAltitudeDifference,
				                         	targetRigidbody.worldCenterOfMass.y + MaxAltitudeDifference), targetPos.z);
			}
		}

		return targetPos;
	}
	
	protected override void OnRegister()
	{
		base.OnRegister ();
		ComponentReference.Init (this);
	}
}
