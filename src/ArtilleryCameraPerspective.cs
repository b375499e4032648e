/*
 * Supplies a unit's camera view by multiplexing three perspectives through a
 * CompoundCameraPerspective: the alive view, a view that rides a fired shell, and a zoom-out view
 * after death. OnFire records the latest shell. Each UpdatePerspective call first updates the
 * compound, then decides whether to jump onto the shell, notice its explosion, return after
 * ShellExplosionDelay, or drop to the dead view. The camera registers with CameraManager in Start
 * under the unit's team and removes itself on death. Compound is only built in Start, so Position,
 * Rotation and the perspective calls need Start to have run first.
 */
using UnityEngine;

public class ArtilleryCameraPerspective : MonoBehaviour, ICameraAnchor, ICameraPerspective, IFireListener, IDeathListener
{
    public bool FollowShell = true;
    public Vector3 _StartRotation = new Vector3(-15, 0, 0);
    public float _StartZoom = 10f;
    public SmoothTransformCameraPerspective AlivePerspective;
    public ZoomOutPerspective DeadPerspective;
    public StallTransformPerspective ShellPerspective;
    private CompoundCameraPerspective Compound;
    public CameraManager.PerspectiveIdent PerspectiveIdent;
    public bool FollowShellSlowMotion;

    private GameObject LastShell;
    private IExplosive LastShellExplosive;
    private float ShellExplosionTime = -1f;
    public float ShellExplosionDelay = 0.8f;

    [ComponentReference]
    private IDeathController DeathController;
    private GameTeam? RegisterTeam;


    #region ICameraAnchor Members

    public float StartZoom
    {
        get
        {
            return this._StartZoom;
        }
    }

    public Quaternion StartRotation
    {
        get
        {
            return Quaternion.Euler(this._StartRotation);
        }
    }

    public ICameraPerspective CameraPerspective
    {
        get
        {
            return this;
        }
    }

    #endregion

    #region ICameraPerspective Members

    private bool HasShell
    {
        get
        {
            return this.LastShell != null || Time.time - ShellExplosionTime < ShellExplosionDelay;

        }
    }


    public Vector3 Position
    {
        get
        {
            return this.Compound.Position;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return this.Compound.Rotation;
        }
    }
    #endregion

    #region IFireListener Members

    /// <summary>
    /// Shells fired while the camera is already riding a shell are ignored, so the view stays on
    /// the first shell until it explodes.
    /// </summary>
    void IFireListener.OnFire(UnityEngine.GameObject bullet)
    {
        if (this.Compound.CurrentElement != this.ShellPerspective)
        {
            this.LastShell = bullet;
            this.LastShellExplosive = bullet.GetComponent<IExplosive>();
        }
    }

    void IFireListener.OnCeaseFire()
    {
    }

    #endregion

    #region ICameraPerspective Members

    public void EnterPerspective()
    {
        this.Compound.EnterPerspective();
    }

    public void ExitPerspective()
    {
        this.Compound.ExitPerspective();
    }

    public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta)
    {
        this.Compound.UpdatePerspective(positionDelta, rotationDelta, zoomDelta);

        // Jumps onto the shell once, seeding the shell view with the current camera pose so the
        // switch starts where the view already is.
        if (FollowShell && this.LastShell != null && !this.LastShellExplosive.IsExploded &&
            this.Compound.CurrentElement != this.ShellPerspective)
        {
            // Get last position/rotation
            Vector3 position = this.Compound.Position;
            Quaternion rotation = this.Compound.Rotation;

            // Switch to follow shell perspective
            this.ShellPerspective.RelativeTo = this.LastShell.transform;
            this.ShellPerspective.SetPerspective(position, rotation);
            this.Compound.SwitchElement(this.ShellPerspective);

            // Follow shell in slow motion if needed
            if (FollowShellSlowMotion)
            {
                GameSpeedManager.Instance.SetSlowMotion(true);
            }
        }

        // Detect shell exploding
        if (this.LastShellExplosive != null && this.LastShellExplosive.IsExploded)
        {
            // Clearing the shell and stamping the time starts the ShellExplosionDelay countdown;
            // e.g. an explosion at Time.time 10.0 with the default 0.8 keeps the shell view until
            // Time.time passes 10.8.
            this.LastShell = null;
            this.LastShellExplosive = null;
            ShellExplosionTime = Time.time;
        }


        // Return from shell to normal perspective
        if (this.LastShell == null &&
            this.Compound.CurrentElement == this.ShellPerspective && 
            Time.time - ShellExplosionTime > ShellExplosionDelay)
        {
            // A unit that died while its shell was airborne goes straight to the dead view, seeded
            // from the alive view's pose rather than the shell view's.
            if (DeathController.IsDead)
            {
                // Switch to dead perspective
                this.DeadPerspective.SetPerspective(this.AlivePerspective.Position, this.AlivePerspective.Rotation);
                this.Compound.InstantSwitchElement(this.DeadPerspective);
            }
            else
            {
                // Switch to normal perspective
                this.Compound.InstantSwitchElement(this.AlivePerspective);
            }

            // Return to normal speed if needed
            if (FollowShellSlowMotion)
            {
                GameSpeedManager.Instance.SetSlowMotion(false);
            }
        }

        // Return to dead perspective if dead
        if (DeathController.IsDead && Compound.CurrentElement == AlivePerspective)
        {
            // Catches a death noticed while in the alive view; the view then moves to the dead
            // perspective, so later frames no longer match this check.
            Vector3 position = this.Compound.Position;
            Quaternion rotation = this.Compound.Rotation;

            // In case of death: Remove camera from regular perspective
            if(this.RegisterTeam.HasValue)
                CameraManager.Instance.RemoveUnitCamera(this.gameObject, this.RegisterTeam.Value, this.PerspectiveIdent);

            // Switch to dead perspective
            this.DeadPerspective.SetPerspective(position, rotation);
            this.Compound.SwitchElement(this.DeadPerspective);
        }
    }

    public void Reset()
    {
        if (this.Compound != null)
            this.Compound.Reset();
    }

    void Start()
    {
        // Initialize multiplexer
        this.Compound = new CompoundCameraPerspective();
        // ShellPerspective is the element that OnFire and UpdatePerspective compare CurrentElement
        // against, so it must be one of the added elements.
        this.Compound.AddElement(this.AlivePerspective);
        this.Compound.AddElement(this.DeadPerspective);
        this.Compound.AddElement(this.ShellPerspective);

        // Register at camera manager
        ITeamAssignment teamAssignment = this.gameObject.GetComponent<ITeamAssignment>();

        // Units without ITeamAssignment are never registered, and RegisterTeam stays null, so both
        // removal paths skip CameraManager.
        if (teamAssignment != null)
        {
            this.RegisterTeam = teamAssignment.Team;
            CameraManager.Instance.RegisterUnitCamera(this.gameObject, this.RegisterTeam.Value, this.PerspectiveIdent, this);
        }
    }

    /// <summary>
    /// Removes the camera from CameraManager as soon as death is reported; the switch to the dead
    /// view still happens in UpdatePerspective.
    /// </summary>
    void IDeathListener.OnDeath()
    {
        // In case of death: Remove camera from perspective
        if (this.RegisterTeam.HasValue)
            CameraManager.Instance.RemoveUnitCamera(this.gameObject, this.RegisterTeam.Value, this.PerspectiveIdent);
    }
    #endregion

    /// <summary>
    /// DeathController is not assigned anywhere else in this class, so it depends on
    /// ComponentReference.Init here; Unity runs Awake before Start.
    /// </summary>
    void Awake()
    {
        ComponentReference.Init(this);
    }
}
