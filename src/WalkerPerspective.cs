using UnityEngine;

/// <summary>
/// Moves away from the inner perspective by the movement keys in the view frame (x strafe, y up,
/// z forward) and, when EnableZoom is set, forward and back with the scroll wheel.
/// </summary>
public class WalkerPerspective : ICameraPerspective
{
	private ICameraPerspective Inner;
	public bool EnableZoom = true;
	private Vector3 Offset;

	public WalkerPerspective(ICameraPerspective inner)
	{
		Inner = inner;
	}

	public Vector3 Position { get { return Inner.Position + Offset; } }

	public Quaternion Rotation { get { return Inner.Rotation; } }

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

		Offset += Rotation * positionDelta;
		if (EnableZoom)
			Offset += Rotation * Vector3.forward * zoomDelta;
	}

	public void Reset()
	{
		Inner.Reset();
	}
}
