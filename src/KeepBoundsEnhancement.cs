/*
 * Steers a plane back toward an anchor and down under a ceiling by returning correction values
 * with weights that rise from zero to one once it passes the radius or the maximum altitude.
 */
using UnityEngine;

public class KeepBoundsEnhancement : MonoBehaviour, IPlaneSteeringEnhancement {

	public Vector3 AnchorPosition;
	public float Radius = 450.0f;
	public float BoundsFalloff = 30.0f;

	public float MaxAltitude = 130.0f;
	public float AltitudeFalloff = 30.0f;

	[ComponentReference]
	private IPlaneController PlaneController;
	[ComponentReference]
	private Rigidbody Rigidbody;

	public float GetElevationCorrection()
	{
		return -1.0f;
	}

	public float GetElevationCorrectionWeight()
	{
		float altitude = PlaneController.Altitude;
		// With the defaults, an altitude of 145 gives (145-130)/30 = 0.5, and anything below 130
		// clamps to 0.
		float weight = (altitude - MaxAltitude) / AltitudeFalloff;

		return Mathf.Clamp(weight, 0.0f, 1.0f);
	}

	public float GetSpeedCorrection()
	{
		return PlaneController.CruiseSpeed;
	}

	public float GetSpeedCorrectionWeight()
	{
		return 0.0f;
	}

	public float GetTurnCorrection()
	{
		Vector3 target = AnchorPosition - transform.position;
		target.y = 0;
		target.Normalize();

		Vector3 movement = Rigidbody.velocity;
		movement.y = 0;
		movement.Normalize();

		float angle = Vector3.Angle(target, movement);

		// The sign of the cross product's y tells which side the anchor lies on, so the angle
		// becomes signed.
		if(Vector3.Cross(target, movement).y < 0) {
			angle = angle * -1;
		}

		// Being 20 degrees or more off course gives full correction.
		float correction = angle / 20.0f;
		correction = Mathf.Clamp(correction, -1.0f, 1.0f);

		return correction;
	}

	public float GetTurnCorrectionWeight()
	{
		Vector3 position = transform.position;
		position.y = 0;

		Vector3 anchor = AnchorPosition;
		anchor.y = 0;

		float distance = Vector3.Distance(position, anchor);
		// With the defaults, a distance of 465 gives (465-450)/30 = 0.5, and anything inside the
		// radius clamps to 0.
		float weight = (distance - Radius) / BoundsFalloff;

		return Mathf.Clamp(weight, 0.0f, 1.0f);
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
