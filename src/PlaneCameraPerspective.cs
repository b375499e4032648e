/*
 * Gives a plane a unit camera that follows it while flying and switches to a zoom-out view once it
 * explodes. Start builds a compound perspective from the alive and dead elements, reads the
 * plane's team and registers the camera with CameraManager. The ICameraPerspective members
 * delegate to that compound. UpdatePerspective checks the explosive on each call, and the first
 * time it sees an explosion it unregisters the camera and hands the current pose to the dead
 * element.
 */
using UnityEngine;

public class PlaneCameraPerspective : MonoBehaviour, ICameraAnchor, ICameraPerspective, IDeathListener
{
	public Vector3 _StartRotation = new Vector3(-15, 0, 0);
	public float _StartZoom = 10;
	public SmoothTransformCameraPerspective AlivePerspective;
	public ZoomOutPerspective DeadPerspective;

	CompoundCameraPerspective Compound;
	public CameraManager.PerspectiveIdent PerspectiveIdent;

	[ComponentReference]
	IDeathController DeathController;
	[ComponentReference]
	IExplosive Explosive;
	[ComponentReference]
	IPlaneController PlaneController;

	GameTeam RegisterTeam;

	public float StartZoom { get { return _StartZoom; } }
	public Quaternion StartRotation { get { return Quaternion.Euler(_StartRotation); } }

	public ICameraPerspective CameraPerspective { get { return this; } }

	public Vector3 Position { get { return Compound.Position; } }
	public Quaternion Rotation { get { return Compound.Rotation; } }

	public void EnterPerspective()
	{
		Compound.EnterPerspective();
	}
	public void ExitPerspective()
	{
		Compound.ExitPerspective();
	}
	public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta)
	{
		Compound.UpdatePerspective(positionDelta, rotationDelta, zoomDelta);
		if (Explosive.IsExploded)
		{
			// This check makes the switch happen once. After InstantSwitchElement the current
			// element is DeadPerspective, so later calls skip this block.
			if (Compound.CurrentElement == AlivePerspective)
			{
				// Below 20 the dead view keeps its configured offset and zoom speed. A crash from
				// higher up sets the offset to 0 and the zoom speed to 3.
				bool wasCrashedFromLowAltitude = PlaneController.Altitude < 20;
				// The pose is captured before switching so that the dead view starts exactly where
				// the alive view was.
				Vector3 position = Compound.Position;
				Quaternion rotation = Compound.Rotation;
				CameraManager.Instance.RemoveUnitCamera(this.gameObject, this.RegisterTeam, this.PerspectiveIdent);
				DeadPerspective.SetPerspective(position, rotation);
				if(!wasCrashedFromLowAltitude)
				{
					DeadPerspective.OffsetAmount = 0;
					DeadPerspective._ZoomSpeed = 3;
				}
				Compound.InstantSwitchElement(DeadPerspective);
			}
		}
	}
	public void Reset()
	{
		// Reset can arrive before Start has created Compound, which is why Compound is checked for
		// null first.
		if (Compound != null)
			Compound.Reset();
	}

	void Start()
	{
		Compound = new CompoundCameraPerspective();
		Compound.AddElement(AlivePerspective);
		Compound.AddElement(DeadPerspective);

		RegisterTeam = this.gameObject.GetComponent<ITeamAssignment>().Team;

		CameraManager.Instance.RegisterUnitCamera(
			this.gameObject,
			this.RegisterTeam,
			this.PerspectiveIdent,
			this
		);
	}

	void IDeathListener.OnDeath()
	{
		// Death only unregisters the camera. The switch to the dead view still waits for
		// Explosive.IsExploded in UpdatePerspective.
		CameraManager.Instance.RemoveUnitCamera(this.gameObject, this.RegisterTeam, this.PerspectiveIdent);
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
