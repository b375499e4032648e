/*
 * Kills the plane when it tilts past MaxAllowedAngle from upright while near the ground. The check
 * runs per frame or per fixed step, depending on super speed.
 */
using UnityEngine;

public class PlaneDieOnTumble : MonoBehaviour
{
	[ComponentReference]
	IDeathController DeathController;
	[ComponentReference]
	IPlaneController PlaneController;

	public float MaxAltitude = 3;
	public float MaxAllowedAngle = 45;

	bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }

	void UpdateTumble()
	{
		var planeController = this.PlaneController;
		float angle = Vector3.Angle(this.gameObject.transform.up, Vector3.up);

		if (angle > MaxAllowedAngle)
		{
			// Without a plane controller any tilt past the limit is fatal. With one, the tilt is
			// fatal only below MaxAltitude, which defaults to 3.
			if (planeController == null || (planeController.Altitude < MaxAltitude))
			{
				DeathController.Die();
			}
		}
	}

	void FixedUpdate()
	{
		if (UseFixedUpdate)
		{
			UpdateTumble();
		}
	}
	void Update()
	{
		if (!UseFixedUpdate)
		{
			UpdateTumble();
		}
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
