/*
 * Pitches a cannon transform about an axis in its parent's frame in each FixedUpdate. The rate is
 * TurnSpeed degrees per second times CannonVerticalTurn, clamped to [-1, 1]. Unlike the horizontal
 * controller, every step is clipped to the min and max angles, which default to ±2°. Death zeroes
 * the input and stops further rotation. Start fixes the axis sign so that a positive turn raises
 * the barrel.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class TransformCannonVerticalTurnController : MonoBehaviour, ICannonVerticalTurnController, IDeathListener
{
    public GameObject Cannon;

    public Vector3 TurnAnchor = new Vector3(0, 0, 0);
    public Vector3 TurnDirection = new Vector3(1, 0, 0);
    [FormerlySerializedAs("TurnSpeed")]
    public float _TurnSpeed = 5; // Preserved for post-war Unity versions compat
    public float _CannonMinAngle = -2; // Preserved for post-war Unity versions compat
    public float _CannonMaxAngle = 2; // Preserved for post-war Unity versions compat

    public float CannonVerticalTurn;

    [ComponentReference]
    IDeathController DeathController;



    public float TurnSpeed { get { return _TurnSpeed; } }

    public float CannonVerticalAngle { get { return GetCannonVerticalAngle(Cannon.transform.forward); } }
    public float GetCannonVerticalAngle(Vector3 direction)
    {
        var parent = Cannon.transform.parent;
        // Elevation is measured against the parent's horizontal plane, so a tilted hull does not
        // count as cannon elevation.
        var transformedDirection = parent.InverseTransformDirection(direction);
        var transformedFlatDirection = transformedDirection;
        transformedFlatDirection.y = 0;
        transformedFlatDirection.Normalize();

        var angle = Vector3.Angle(transformedDirection, transformedFlatDirection);
        // The angle comes out unsigned, so the y component gives the sign: a local (0,1,1) gives
        // +45 and (0,-1,1) gives -45.
        if (transformedDirection.y < 0)
        {
            angle *= -1;
        }

        return angle;
    }

    public float CannonMinAngle { get { return _CannonMinAngle; } }
    public float CannonMaxAngle { get { return _CannonMaxAngle; } }

    bool IsDead { get { return DeathController.IsDead; } }
    public void SetCannonVerticalTurn(float turn)
    {
        if (IsDead)
        {
            return;
        }

        CannonVerticalTurn = turn;
    }

    void IDeathListener.OnDeath()
    {
        CannonVerticalTurn = 0;
    }



    void UpdateTurn()
    {
        if (IsDead)
        {
            return;
        }

        var angle = CannonVerticalAngle;
        var angularVelocity = Mathf.Max(-1, Mathf.Min(1, CannonVerticalTurn)) * this.TurnSpeed * Time.fixedDeltaTime;

        // The clamp always applies. At an angle of 1.95 with a max of 2, a 0.1° step shrinks to
        // 0.05, and at 2 an upward step becomes 0.
        angularVelocity = Mathf.Max(CannonMinAngle, Mathf.Min(CannonMaxAngle, angle + angularVelocity)) - angle;

        var parent = Cannon.transform.parent;
        var anchor = parent.TransformPoint(TurnAnchor);
        var direction = parent.TransformDirection(TurnDirection);
        Cannon.transform.RotateAround(anchor, direction, angularVelocity);
    }



    void OnDrawGizmosSelected()
    {
        var cannon = this.gameObject;
        if (Cannon != null)
        {
            cannon = Cannon;
        }

        var anchor = cannon.transform.TransformPoint(TurnAnchor);
        var direction = cannon.transform.TransformDirection(TurnDirection);
        Debug.DrawLine(anchor, anchor + direction);

        DebugExtension.DrawPoint(anchor, 1);
        DebugExtension.DrawPoint(anchor + direction, 1);
    }



    void FixedUpdate()
    {
        UpdateTurn();
    }



    void Start()
    {
        var parent = Cannon.transform.parent;
        var turnAxis = parent.TransformDirection(TurnDirection);
        // Flips the axis sign so that axis × forward points along this object's up. With a level
        // cannon, the default (1,0,0) × (0,0,1) = (0,-1,0), so it is flipped to (-1,0,0). The
        // change is written into the public TurnDirection field.
        if (Vector3.Dot(Vector3.Cross(turnAxis, Cannon.transform.forward), transform.up) < 0)
        {
            TurnDirection *= -1;
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
