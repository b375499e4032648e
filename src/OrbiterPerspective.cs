using UnityEngine;

/// <summary>
/// Looks at the inner perspective's position from OrbitRadius away. The view turns by
/// HorizontalRotation (yaw, mouse x) and VerticalRotation (mouse y; positive looks up, so a unit
/// camera's -15 looks down on the unit from behind) on top of the inner heading and pitch; the
/// scroll wheel zooms when EnableZoom is set.
/// </summary>
public class OrbiterPerspective : ICameraPerspective
{
	private const float MinRadius = 1f;
	private const float MaxPitch = 89f;

	private ICameraPerspective Inner;
	public bool EnableZoom = true;
	public float OrbitRadius;
	public float VerticalRotation;
	public float HorizontalRotation;

	public OrbiterPerspective(ICameraPerspective inner)
	{
		Inner = inner;
	}

	private float Pitch
	{
		get { return Mathf.Clamp(Mathf.DeltaAngle(0, Inner.Rotation.eulerAngles.x - VerticalRotation), -MaxPitch, MaxPitch); }
	}

	public Quaternion Rotation
	{
		get { return Quaternion.Euler(Pitch, Inner.Rotation.eulerAngles.y + HorizontalRotation, 0); }
	}

	public Vector3 Position
	{
		get { return Inner.Position - Rotation * Vector3.forward * OrbitRadius; }
	}

	public void EnterPerspective()
	{
		Inner.EnterPerspective();
	}

	public void ExitPerspective()
	{
		Inner.ExitPerspective();
	}

	public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta)
	{
		Inner.UpdatePerspective(positionDelta, rotationDelta, zoomDelta);

		HorizontalRotation += rotationDelta.x;
		// Mouse up looks up; the pitch stops short of straight up or down.
		float innerPitch = Inner.Rotation.eulerAngles.x;
		float pitch = Mathf.Clamp(Mathf.DeltaAngle(0, innerPitch - VerticalRotation - rotationDelta.y), -MaxPitch, MaxPitch);
		VerticalRotation = innerPitch - pitch;

		if (EnableZoom)
			OrbitRadius = Mathf.Max(MinRadius, OrbitRadius - zoomDelta);
	}

	public void Reset()
	{
		Inner.Reset();
	}
}
