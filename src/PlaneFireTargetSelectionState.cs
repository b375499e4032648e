/*
 * Picks the cannon's aiming point and corrects it from watched bullets. OnFire queues each fired
 * bullet. GetTargetPosition estimates how far each queued bullet will pass from the target,
 * averages those misses and shifts the aim the other way, then raises it for gravity drop over the
 * flight time. The queue is created in OnEnter, so OnFire must not come before the state is
 * entered, and it is emptied when the target changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class PlaneFireTargetSelectionState
	: TargetSelectionState, IFireListener
{
	[ComponentReference]
	private ICannonFireController CannonFireController;
	
	private Queue<GameObject> ActiveBullets;
	
	public GameObject LastTarget;
	
	public float MinDist = 8;
	
	/// <summary>
	/// Moves bullet and target forward by t, the time the bullet needs to cover da along its path,
	/// and adds gravity drop to the bullet. The error is the offset from the projected target to
	/// the closest point on the bullet's line.
	/// </summary>
	bool GetBulletError(GameObject target, GameObject bullet, out Vector3 error, out float weight)
	{
		Rigidbody targetRigidbody = target.GetComponent<Rigidbody> ();
		Rigidbody bulletRigidbody = bullet.GetComponent<Rigidbody> ();
		IBulletController bulletController = bullet.GetComponent<IBulletController> ();
		// A bullet that hit the target gives zero error at full weight. Bullets slower than 10 get
		// weight 0 and are ignored.
		if (bulletController.FirstHitTarget == target) {
			error = Vector3.zero;
			weight = 1;
			return false;
		}
		Vector3 targetPos = targetRigidbody.worldCenterOfMass;
		Vector3 bulletPos = bulletRigidbody.worldCenterOfMass;
		Vector3 targetVel = targetRigidbody.velocity;
		Vector3 bulletVel = bulletRigidbody.velocity;
		if (bulletVel.magnitude < 10) {
			error = Vector3.zero;
			weight = 0;
			return false;
		}
		Vector3 bulletDir = bulletVel.normalized;
		float da = Vector3.Dot (targetPos - bulletPos, bulletDir);
		float t = da / bulletVel.magnitude;
		Vector3 targetProjectedPos = targetPos + targetVel * t;
		Vector3 bulletProjectedPos = bulletPos + bulletVel * t;
		Vector3 gravity = Physics.gravity * t * t / 2.0f;
		bulletProjectedPos += gravity;
		Vector3 nearestTargetPos = Math3d.ProjectPointOnLine (bulletProjectedPos, bulletDir, targetProjectedPos);
		error = (nearestTargetPos - targetProjectedPos);
		// dist is the plane-to-target distance, floored at twice MinDist. Weight falls as |da|
		// approaches it: with MinDist 8, a target 100 away and a bullet 20 short, weight = 1 -
		// 12/92 ≈ 0.87. The bullet is marked for removal once it is past the target by more than
		// half of dist.
		float dist = Vector3.Distance (targetPos, GameObject.transform.position);
		dist = Mathf.Max (dist, MinDist * 2.0f);
		weight = (Mathf.Abs (da) - MinDist) / (dist - MinDist);
		weight = 1 - Mathf.Clamp (weight, 0, 1);
		return da < -dist * 0.5f;
	}
	
	public override Vector3? GetTargetPosition (GameObject target)
	{
		if (target == null) {
			return null;
		}
		if (target != LastTarget) {
			ActiveBullets.Clear();
		}
		LastTarget = target;
		Vector3 targetPos = target.transform.position;
		Rigidbody targetRigidbody = target.GetComponent<Rigidbody> ();
		Vector3 averageError = Vector3.zero;
		float averageWeight = 0;
		if (targetRigidbody != null) {
			targetPos = targetRigidbody.worldCenterOfMass;
			int removedCount = 0;
			foreach (GameObject bullet in ActiveBullets) {
				if (bullet == null) {
					continue;
				}
				Vector3 error;
				float weight;
				bool remove = GetBulletError(target, bullet, out error, out weight);
				// Squared weights favour bullets that are close to the target.
				averageError += error * weight * weight;
				averageWeight += weight * weight;
				if (remove) {
					removedCount++;
				}
			}
			// Dequeues from the front, treating the oldest bullets as the ones that have flown
			// past.
			for (int i = 0; i < removedCount; i++) {
				ActiveBullets.Dequeue ();
			}
		}
		if (averageWeight > 0.001f) {
			averageError /= averageWeight;
		}
		targetPos -= averageError;
		float distance = Vector3.Distance (targetPos, GameObject.transform.position);
		// Flight time at muzzle speed: a target 300 away at muzzle speed 300 gives 1 s, which
		// raises the aim by half of gravity times 1 s squared.
		float flyProjection = distance / CannonFireController.MuzzleSpeed;
		Vector3 gravity = - Physics.gravity * flyProjection * flyProjection / 2.0f; // acounting the gravitational effect
		targetPos += gravity;
		return targetPos;
	}
	
	protected override void OnEnter ()
	{
		base.OnEnter ();
		ActiveBullets = new Queue<GameObject> ();
	}
	
	void IFireListener.OnFire (GameObject bullet)
	{
		ActiveBullets.Enqueue (bullet);
	}
	
	void IFireListener.OnCeaseFire ()
	{
		
	}
}
