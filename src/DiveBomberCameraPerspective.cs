/*
 * Camera view for one dive bomber that forwards every camera call to a compound of three sub-views
 * and chooses among them on each update. Start builds the compound and registers this component
 * with CameraManager. OnFire records the latest bomb. UpdatePerspective then follows that bomb,
 * returns to the plane view BombExplosionDelay seconds after the bomb explodes, and switches to
 * the zoom-out view once the plane itself has exploded; at that switch the unit camera is also
 * removed from CameraManager.
 */
using UnityEngine;

public class DiveBomberCameraPerspective : MonoBehaviour, ICameraAnchor, ICameraPerspective, IFireListener, IDeathListener 
{
    [UnityEngine.Serialization.FormerlySerializedAs("UnitPerspective")]
    public SmoothTransformCameraPerspective AlivePerspective;
    public ZoomOutPerspective DeadPerspective;
    public StallTransformPerspective BombPerspective;

    public Vector3 _StartRotation = new Vector3(-15, 0, 0);
    public float _StartZoom = 10;

    public float StartZoom
    {
        get
        {
            return _StartZoom;
        }
    }

    public Quaternion StartRotation
    {
        get
        {
            return Quaternion.Euler(_StartRotation);
        }
    }

    
    private CompoundCameraPerspective Compound;

    public CameraManager.PerspectiveIdent PerspectiveIdent;

    GameObject LastBomb;
    IExplosive LastBombExplosive;
    /// <summary>
    /// Stamped with Time.time when the tracked bomb explodes; the return to the plane view is timed
    /// from this value.
    /// </summary>
    private float BombExplosionTime = -1;
    public float BombExplosionDelay = 2;

    public ICameraPerspective CameraPerspective
    {
        get 
        {
            return this;
        }
    }

    bool HasBomb
    {
        get
        {
            return LastBomb != null || (Time.time - BombExplosionTime) < BombExplosionDelay;
        }
    }

    [ComponentReference]
    IDeathController DeathController;

    [ComponentReference]
    IExplosive Explosive;

    [ComponentReference]
    IPlaneController PlaneController;

    #region IFireListener implementation
    void IFireListener.OnFire(GameObject bullet)
    {
        // Only the latest fired object is tracked, so a new shot replaces the previous one.
        LastBomb = bullet;
        LastBombExplosive = bullet.GetComponent<IExplosive>();
    }

    void IFireListener.OnCeaseFire()
    {
    }
    #endregion

    #region ICameraAnchor implementation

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

    #endregion

    public void EnterPerspective()
    {
        Compound.EnterPerspective();
    }
    
    public void ExitPerspective()
    {
        Compound.ExitPerspective();
    }

    GameTeam RegisterTeam;
    public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta)
    {
        Compound.UpdatePerspective(positionDelta, rotationDelta, zoomDelta);

        // This runs once per bomb: the current-element check stops it repeating while the bomb
        // falls. The bomb view starts from the camera's present position and rotation, relative to
        // the bomb's transform.
        if (LastBomb != null
            && !LastBombExplosive.IsExploded
            && Compound.CurrentElement != BombPerspective)
        {
            Vector3 position = Compound.Position;
            Quaternion rotation = Compound.Rotation;
            BombPerspective.RelativeTo = LastBomb.transform;
            BombPerspective.SetPerspective(position, rotation);
            Compound.SwitchElement(BombPerspective);
        }

        if (LastBombExplosive != null &&
            LastBombExplosive.IsExploded)
        {
            // Clearing both references keeps LastBomb null until the next OnFire, and the next
            // block needs that before it can leave the bomb view.
            LastBomb = null;
            LastBombExplosive = null;
            BombExplosionTime = Time.time;
        }

        // Example: with the default delay of 2 and an explosion at 10.0 s, the bomb view holds
        // until the first update after 12.0 s.
        if (LastBomb == null &&
            Compound.CurrentElement == BombPerspective && 
            (Time.time - BombExplosionTime) > BombExplosionDelay)
        {
            AlivePerspective.Reset();
            Compound.InstantSwitchElement(AlivePerspective);
        }

        // This is only checked from the plane view, so a plane destroyed while its bomb is being
        // followed switches to the wreck view only after the bomb view hands back.
        if (Explosive.IsExploded
            && Compound.CurrentElement == AlivePerspective)
        {
            bool lowEnoughForSmallTransition = PlaneController.Altitude < 20;
            Vector3 position = Compound.Position;
            Quaternion rotation = Compound.Rotation;
            CameraManager.Instance.RemoveUnitCamera(this.gameObject, RegisterTeam, PerspectiveIdent);

            DeadPerspective.SetPerspective(position, rotation);

            // At an altitude of 20 or more, the wreck view drops its offset and uses zoom speed 3,
            // overriding the inspector values.
            if (!lowEnoughForSmallTransition)
            {
                DeadPerspective.OffsetAmount = 0;
                DeadPerspective._ZoomSpeed = 3;
            }
            Compound.InstantSwitchElement(DeadPerspective);
        }
    }

    public void Reset()
    {
        if (Compound != null)
            Compound.Reset();
    }

    // Use this for initialization
    void Start () 
    {
        Compound = new CompoundCameraPerspective();
        Compound.AddElement(AlivePerspective);
        Compound.AddElement(DeadPerspective);
        Compound.AddElement(BombPerspective);

        RegisterTeam = this.gameObject.GetComponent<ITeamAssignment>().Team;
        CameraManager.Instance.RegisterUnitCamera(this.gameObject, RegisterTeam, PerspectiveIdent, this);
    }

    void IDeathListener.OnDeath()
    {
        CameraManager.Instance.RemoveUnitCamera(this.gameObject, RegisterTeam, PerspectiveIdent);
    }
    
    void Awake()
    {
        ComponentReference.Init(this);
    }
}
