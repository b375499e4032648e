/*
 * Camera anchor for a unit that blends a smooth follow perspective and a zoom-out perspective
 * through a CompoundCameraPerspective. Awake builds the compound with the follow perspective
 * first, so it starts with full weight. Start registers the camera with CameraManager under the
 * unit's team. Each update goes through the compound, and when the unit dies it unregisters the
 * camera and blends toward a zoom-out that starts from the current pose.
 */
using UnityEngine;


public class DieGlockeCameraPerspective : MonoBehaviour, ICameraAnchor, ICameraPerspective, IDeathListener
{
    public Vector3 _StartRotation = new Vector3(-15, 0, 0);
    public float _StartZoom = 10;

    public SmoothDieGlockeCameraPerspective AlivePerspective;
    public ZoomOutPerspective DeadPerspective;

    private CompoundCameraPerspective Compound;

    public CameraManager.PerspectiveIdent PerspectiveIdent;

    [ComponentReference]
    private IDeathController DeathController;

    private GameTeam RegisterTeam;

    public ICameraPerspective CameraPerspective { get { return this; } }
    public float StartZoom { get { return _StartZoom; } }
    public Quaternion StartRotation { get { return Quaternion.Euler(_StartRotation); } }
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
        // Checking the current element makes this branch run once, because after the switch the
        // current element is DeadPerspective.
        if (DeathController.IsDead && Compound.CurrentElement == AlivePerspective)
        {
            // The blended pose is captured before switching, so the zoom-out starts exactly where
            // the camera is.
            Quaternion rotation = Rotation;
            Vector3 position = Position;
            CameraManager.Instance.RemoveUnitCamera(gameObject, RegisterTeam, PerspectiveIdent);
            DeadPerspective.SetPerspective(position, rotation);
            Compound.SwitchElement(DeadPerspective);
        }
    }

    void IDeathListener.OnDeath()
    {
        CameraManager.Instance.RemoveUnitCamera(gameObject, RegisterTeam, PerspectiveIdent);
    }

    public void Reset()
    {
        // Compound is null until Awake has run.
        if (Compound != null)
            Compound.Reset();
    }

    void Start ()
    {
        // The team is cached so that every RemoveUnitCamera call passes the same team that was
        // registered.
        RegisterTeam = gameObject.GetComponent<ITeamAssignment>().Team;
        CameraManager.Instance.RegisterUnitCamera(gameObject, RegisterTeam, PerspectiveIdent, this);
    }

    void Awake()
    {
        Compound = new CompoundCameraPerspective();
        Compound.AddElement(AlivePerspective);
        Compound.AddElement(DeadPerspective);
        ComponentReference.Init(this);
    }
}
