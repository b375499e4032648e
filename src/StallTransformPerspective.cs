/*
 * Keeps the camera partway between a fixed start pose and the anchor point of a followed
 * transform. UpdatePerspective tracks RelativeTo as the smoothed base does: the position is copied
 * straight over and the rotation eases in over 0.5 seconds. Position blends StartPosition toward
 * the anchor by FollowRatio. Rotation looks from that point toward the anchor and blends from
 * StartRotation by the same ratio. Reset and SetPerspective set the start pose.
 */
using System;
using UnityEngine;

[Serializable]
public class StallTransformPerspective: ICameraPerspective
{
	public Transform RelativeTo;
	public Vector3 _Anchor;
	public Vector3 StartPosition;
	public Quaternion StartRotation;
	private Vector3 LastPosition;
	private Quaternion LastRotation;
	/// <summary>
	/// At 0.8 the camera sits 80% of the way from StartPosition to the followed anchor.
	/// </summary>
	public float FollowRatio = 0.8f;

	private float LastUpdate = -1.0f; 	
	public StallTransformPerspective()
	{
	}
	
	public Vector3 Position
	{
		get
		{
			Vector3 newAnchor = LastPosition + LastRotation * _Anchor;
			Vector3 ret = Vector3.Lerp(StartPosition, newAnchor, FollowRatio);
			
			return ret;
		}
	}

	public Quaternion Rotation
	{
		get
		{
			// v equals (1 - FollowRatio) times (anchor - StartPosition): with a ratio of 0.8 and
			// an anchor 10 units from the start, v is 2 units long.
			Vector3 v = (LastPosition + LastRotation * _Anchor) - Position;
			Quaternion rot = StartRotation;
			
			// When the camera sits on the anchor, v is near zero and StartRotation is kept, since
			// LookRotation needs a nonzero direction.
			if(v.magnitude > 0.001f)
			{
				Vector3 p = Vector3.Cross(v, Vector3.up);	
				Vector3 u = Quaternion.AngleAxis(90.0f, p) * v;
				rot = Quaternion.LookRotation(v, u);
			}
			
			return Quaternion.Lerp(StartRotation, rot, FollowRatio);
		}
	}
		
	public void Reset()
	{
		if(RelativeTo == null)
			return;
		
		StartPosition = RelativeTo.position + RelativeTo.rotation * _Anchor;
		StartRotation = RelativeTo.rotation;
	}
	
	public void EnterPerspective()
	{
	}

	public void ExitPerspective()
	{
	}

	public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta)
	{
		if(RelativeTo == null)
			return;
		
		// The first update snaps to the transform, and the clamp then makes t equal 1.
		if(LastUpdate < 0.0f)
		{
			LastPosition = RelativeTo.position;
			LastRotation = RelativeTo.rotation;
		}
		
		float PositionRatio = 1.0f;
		float RotationDuration = 0.5f;
			
		LastPosition = Vector3.Lerp(LastPosition, RelativeTo.position, PositionRatio);
		
		float t = Mathf.Clamp01((Time.unscaledTime - LastUpdate) / RotationDuration);
		
		LastRotation = Quaternion.Lerp(LastRotation, RelativeTo.rotation, t);
		
		LastUpdate = Time.unscaledTime;
	}
	
	public void SetPerspective(Vector3 position, Quaternion rotation)
	{
		StartPosition = position;
		// LastPosition is chosen so that LastPosition plus the rotated anchor lands on the given
		// position; the camera then sits exactly on it and Rotation returns StartRotation.
		LastPosition = position - rotation * _Anchor;
		StartRotation = rotation;
		LastRotation = rotation;
	}
}
