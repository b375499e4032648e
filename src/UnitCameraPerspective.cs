/*
 * Forwards camera calls to a compound perspective that holds an alive element and a dead element.
 * Start registers the unit's camera with the camera manager under its team and ident, and death
 * removes it. When UpdatePerspective finds the unit dead while the alive element is still current,
 * it captures the present pose and unregisters the camera. It then seeds the dead perspective with
 * that pose and switches to it, so the view carries on from where it was.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class UnitCameraPerspective: MonoBehaviour, ICameraAnchor, ICameraPerspective, IDeathListener
{
	[FormerlySerializedAs("_CameraPerspective")]
	public SmoothTransformCameraPerspective AlivePerspective;
	
	public ZoomOutPerspective DeadPerspective;
	
	private CompoundCameraPerspective Compound;
	
	
	public CameraManager.PerspectiveIdent PerspectiveIdent;

	[ComponentReference]
	private IDeathController DeathController;

	public Vector3 _StartRotation = new Vector3(-15, 0, 0);
	public float _StartZoom = 10.0f;	
	public ICameraPerspective CameraPerspective { get { return this; } }
	public float StartZoom	{ get { return _StartZoom; } }
	public Quaternion StartRotation { get { return Quaternion.Euler(_StartRotation); } }

	public Vector3 Position
	{
		get
		{
			return Compound.Position;
		}	
	}
	
	public Quaternion Rotation
	{
		get
		{
			return Compound.Rotation;
		}
	}
	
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
	
		if(DeathController.IsDead && Compound.CurrentElement == AlivePerspective)
		{
			// The pose is read before switching, because Position and Rotation come from whichever
			// element is current.
			var rotation = Rotation;
			var position = Position;
		
			CameraManager.Instance.RemoveUnitCamera(gameObject, RegisterTeam, PerspectiveIdent);
			
			DeadPerspective.SetPerspective(position, rotation);
						
			Compound.SwitchElement(DeadPerspective);
		}
	}
	
	public void Reset()
	{
		Compound.Reset();
	}

	/// <summary>
	/// Stored at Start, so removal passes the same team that was used for registration.
	/// </summary>
	private GameTeam RegisterTeam;	
	private void Start()
	{
		RegisterTeam = gameObject.GetComponent<ITeamAssignment>().Team;
		CameraManager.Instance.RegisterUnitCamera(gameObject, RegisterTeam, PerspectiveIdent, this);
	}
	
	void IDeathListener.OnDeath()
	{
		CameraManager.Instance.RemoveUnitCamera(gameObject, RegisterTeam, PerspectiveIdent);
	}

	private void Awake()
	{
		// Awake builds Compound, which Position, Rotation and the update calls all use.
		Compound = new CompoundCameraPerspective();
		
		Compound.AddElement(AlivePerspective);
		Compound.AddElement(DeadPerspective);
		
		ComponentReference.Init(this);
	}
}
