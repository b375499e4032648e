/*
 * Gives the smoothed camera the position and rotation of RelativeTo, and has nothing to follow
 * while RelativeTo is null.
 */
using System;
using UnityEngine;

[Serializable]
public class SmoothTransformCameraPerspective: SmoothCameraPerspectiveBase
{	
	public Transform RelativeTo;

	public SmoothTransformCameraPerspective()
	{
	}
	
	protected override bool HasCurrent
	{
		get
		{
			return RelativeTo != null;
		}
	}

	protected override Vector3 CurrentPosition
	{
		get
		{
			return RelativeTo.position;
		}
	}

	protected override Quaternion CurrentRotation
	{
		get
		{
			return RelativeTo.rotation;
		}
	}
}
