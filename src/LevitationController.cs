/*
 * Holds a living rigidbody hovering about LevitationHeight above the ground. A throttled downward
 * raycast measures the height, which is smoothed and then turned into anti-gravity force and
 * vertical damping each physics step, while rotation is pushed back upright.
 */
using UnityEngine;

public class LevitationController : MonoBehaviour {
	[ComponentReference]
	private Rigidbody Rigidbody;

	public float LevitationHeight = 4.0f;

	public Vector3 LevitationAnchor;
	public float LastDetectionTime = -1.0f;

	public float DetectionInterval = 0.333f;
	public float LastHeight;
	public float CurrentHeight = -1.0f;

	public LayerMask LayerMask;

	[ComponentReference] 
	private IDeathController DeathController;

	public float StartTime;
	
	private void UpdateHeight() {
		bool first = LastDetectionTime < 0.0f;
		if(Time.time > LastDetectionTime + DetectionInterval) {
			LastDetectionTime = Time.time;

			Ray toGround = new Ray(transform.TransformPoint(LevitationAnchor), -Vector3.up);
			RaycastHit hit;
			// The ray reaches twice the hover height, and a miss counts as that maximum, which
			// yields zero lift.
			bool hitWater = Physics.Raycast(toGround, out hit, LevitationHeight * 2, LayerMask);
			if(hitWater) {
				LastHeight = hit.distance;
			} else {
				LastHeight = LevitationHeight * 2;
			}
		}

		float weight = Time.fixedDeltaTime;
		if(first)
			weight = 1.0f;

		// The first sample is taken as-is; later ones blend in at weight fixedDeltaTime, so a step
		// of 0.02 moves 2% toward the new reading.
		CurrentHeight = (weight * LastHeight + (1.0f - weight) * CurrentHeight);
	}

	private void UpdateLevitation() {
		Rigidbody rigidbody = Rigidbody;
		rigidbody.AddForce(-rigidbody.velocity.y * Vector3.up * Time.deltaTime * 3.0f, ForceMode.Acceleration);

		// At the hover height the weight is 1 and cancels gravity; at the ground it is 2, and at
		// twice the height it is 0.
		float weight = 2.0f - CurrentHeight / LevitationHeight;
		weight = Mathf.Clamp(weight, 0.0f, 2.0f);
		rigidbody.AddForce(rigidbody.mass * -Physics.gravity * weight, ForceMode.Force);
	}

	private void UpdateRotation() {
		Rigidbody rigidbody = Rigidbody;

		Quaternion inverse = Quaternion.Inverse(rigidbody.rotation);

		rigidbody.AddTorque(inverse.x, inverse.y, inverse.z, ForceMode.Acceleration);
		rigidbody.angularVelocity = Vector3.zero;
	}

	private void FixedUpdate() {
		// Dead units get no lift, damping or rotation hold.
		if(DeathController.IsDead)
			return;

		UpdateHeight();
		UpdateLevitation();
		UpdateRotation();
	}

	private void Start() {
		LastDetectionTime = -1.0f;
		StartTime = Time.time;
	}

	private void Awake() {
		ComponentReference.Init(this);
	}
}
