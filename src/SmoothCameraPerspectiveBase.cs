/*
 * Builds a camera pose that follows a position and rotation supplied by the subclass. Each
 * UpdatePerspective copies the current position straight over and eases the kept rotation toward
 * the current one. Position and Rotation are then worked out from these kept values, offset by
 * _Anchor and _Direction. While HasCurrent is false nothing updates.
 */
using UnityEngine;

public abstract class SmoothCameraPerspectiveBase: ICameraPerspective
{
	public Vector3 _Direction = Vector3.forward;
	public Vector3 _Anchor;
	private Vector3 LastPosition;
	private Quaternion LastRotation;
	private float LastUpdate = -1.0f;	
	public bool HorizontalRotationOnly = true;	
	protected abstract bool HasCurrent { get; }
	protected abstract Vector3 CurrentPosition { get; }
	protected abstract Quaternion CurrentRotation { get; }
	
	protected SmoothCameraPerspectiveBase()
	{
	}
				
	public Vector3 Position
	{
		get
		{
			Vector3 r = LastPosition + LastRotation * _Anchor;
			
			return r;
		}	
	}
	
	public Quaternion Rotation
	{
		get
		{
			if(HorizontalRotationOnly)
			{
				// Flattening the view direction onto the ground plane keeps the camera from
				// pitching or rolling.
				Vector3 g = Vector3.ProjectOnPlane(LastRotation * _Direction, Vector3.up);
				return Quaternion.LookRotation(g, Vector3.up);
			}
			
			Vector3 h = LastRotation * _Direction;
			
			Vector3 p = Vector3.Cross(h, Vector3.up);	
			// Turning h by 90 degrees about the sideways axis gives an up vector perpendicular to
			// the view direction.
			Vector3 u = Quaternion.AngleAxis(90.0f, p) * h;
			
			return Quaternion.LookRotation(h, u);	
		}
	}
	
	public void EnterPerspective()
	{
	}

	public void ExitPerspective()
	{
	}
	
	public void Reset()
	{
		if(!HasCurrent)
			return;
		
		LastPosition = CurrentPosition;
		LastRotation = CurrentRotation;
	}
	
	public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta)
	{
		if(!HasCurrent)
			return;
		
		// On the first update LastUpdate is -1, so the pose snaps to the current one, and the
		// large elapsed time then clamps t to 1.
		if(LastUpdate < 0.0f)
		{
			LastPosition = CurrentPosition;
			LastRotation = CurrentRotation;
		}
		
		float PositionRatio = 1.0f;
		float RotationDuration = 0.5f;
			
		// With a ratio of 1, Lerp returns CurrentPosition, so the position follows with no lag.
		LastPosition = Vector3.Lerp(LastPosition, CurrentPosition, PositionRatio);
		
		// For example, 0.1 seconds after the last update t is 0.2, so the rotation covers 20% of
		// the remaining turn.
		float t = Mathf.Clamp01((Time.unscaledTime - LastUpdate) / RotationDuration);
		LastRotation = Quaternion.Lerp(LastRotation, CurrentRotation, t);
		
		LastUpdate = Time.unscaledTime;
	}
}
