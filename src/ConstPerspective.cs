using UnityEngine;

/// <summary>
/// A fixed pose: the camera object's position and rotation when it was created, so the free camera
/// starts where the view is.
/// </summary>
public class ConstPerspective : ICameraPerspective
{
	private Vector3 _Position;
	private Quaternion _Rotation;

	public ConstPerspective(GameObject cameraObject)
	{
		_Position = cameraObject.transform.position;
		_Rotation = cameraObject.transform.rotation;
	}

	public Vector3 Position { get { return _Position; } }

	public Quaternion Rotation { get { return _Rotation; } }

	public void EnterPerspective() { }

	public void ExitPerspective() { }

	public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta) { }

	public void Reset() { }
}
