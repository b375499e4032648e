/*
 * Yaws a cannon transform about a configurable axis in each FixedUpdate. The rate is TurnSpeed
 * degrees per second times CannonTurn, clamped to [-1, 1]. The angle is measured in this object's
 * local frame against the cannon's flattened forward, captured at Start. When min and max span
 * less than 360°, each step is clipped so the angle stays within them. Death zeroes the turn
 * input, and a dead turret ignores input and stops rotating.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class TransformCannonTurnController : MonoBehaviour, ICannonTurnController, IDeathListener
{
    public GameObject Cannon;

    public Vector3 TurnAnchor = new Vector3(0, 0, 0);
    public Vector3 TurnDirection = new Vector3(0, 1, 0);
    [FormerlySerializedAs("TurnSpeed")]
    public float _TurnSpeed = 5; // Preserved for post-war Unity versions compat
    public float _CannonMinAngle = -180; // Preserved for post-war Unity versions compat
    public float _CannonMaxAngle = 180; // Preserved for post-war Unity versions compat

    public float CannonTurn;

    Vector3 OriginalDirection;

    [ComponentReference]
    IDeathController DeathController;



    public float TurnSpeed { get { return _TurnSpeed; } }
    public float CannonMinAngle { get { return _CannonMinAngle; } }
    public float CannonMaxAngle { get { return _CannonMaxAngle; } }



    public Vector3 CannonDirection
    {
        get
        {
            var result = Cannon.transform.forward;
            result.y = 0;
            result.Normalize();
            return result;
        }
    }

    public float CannonAngle { get { return GetCannonAngle(Cannon.transform.forward); } }
    public float GetCannonAngle(Vector3 direction)
    {
        // Working in this object's local frame means turning the parent hull does not change the
        // measured turret angle.
        var transformedDirection = transform.InverseTransformDirection(direction);
        var angle = Vector3.Angle(OriginalDirection, transformedDirection);
        var normal = Vector3.Cross(OriginalDirection, transformedDirection);
        // Positive means turned toward +x. From forward (0,0,1) to right (1,0,0), the cross
        // product is (0,1,0).
        if (normal.y < 0)
        {
            angle *= -1;
        }

        return angle;
    }



    bool IsDead { get { return DeathController.IsDead; } }
    public void SetCannonTurn(float turn)
    {
        if (IsDead)
        {
            return;
        }

        CannonTurn = turn;
    }



    void IDeathListener.OnDeath()
    {
        CannonTurn = 0;
    }



    void UpdateTurn()
    {
        if (IsDead)
        {
            return;
        }

        var angle = CannonAngle;
        // A full turn with TurnSpeed 5 and a 0.02 s step moves 0.1° per step.
        var angularVelocity = Mathf.Max(-1, Mathf.Min(1, CannonTurn)) * this.TurnSpeed * Time.fixedDeltaTime;

        // The default -180 to 180 spans exactly 360°, so it is treated as unlimited. With limits
        // of ±30 and an angle of 29.95, a +0.1 step is cut to 0.05.
        if (CannonMaxAngle - CannonMinAngle < 359.999f)
        {
            angularVelocity = Mathf.Max(CannonMinAngle, Mathf.Min(CannonMaxAngle, angle + angularVelocity)) - angle;
        }

        var anchor = Cannon.transform.TransformPoint(TurnAnchor);
        var direction = Cannon.transform.TransformDirection(TurnDirection);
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
        var turnAxis = Cannon.transform.TransformDirection(TurnDirection);
        // Flips the axis sign so that axis × forward points along this object's right. With the
        // default up axis and a level cannon, (0,1,0) × (0,0,1) = (1,0,0), so the axis is left
        // unchanged.
        if (Vector3.Dot(Vector3.Cross(turnAxis, Cannon.transform.forward), transform.right) < 0)
        {
            TurnDirection *= -1;
        }

        // Captured after the flip and flattened onto the local horizontal plane, so it is the zero
        // reference for GetCannonAngle.
        OriginalDirection = transform.InverseTransformDirection(Cannon.transform.forward);
        OriginalDirection.y = 0;
        OriginalDirection.Normalize();
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
