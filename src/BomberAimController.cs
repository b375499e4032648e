using UnityEngine;

public class BomberAimController : MonoBehaviour, IBomberAimController, IAimController
{

    [ComponentReference]
    Rigidbody Rigidbody;

    [ComponentReference]
    IBomberFireController FireController;

    public float _StrikingDistance = 100;

    public float AimDistanceTolerance = 10;

    public float StrikingDistance { get { return _StrikingDistance; } }

    public float BlindSpotDistance { get { return 10; } }

    public bool IsTargetVisible(GameObject target)
    {
        Vector3 targetCenter = target.transform.position;
        var rigidBody = target.GetComponent<Rigidbody>();
        if (rigidBody != null)
            targetCenter = target.transform.TransformPoint(rigidBody.centerOfMass);

        return IsTargetVisible(targetCenter);
    }

    public Vector3 GetBombPosition(float altitude)
    {
        float Vy = -Rigidbody.velocity.y;
        float ki = FireController.BombAnchor.y - altitude;
        float ay = -Physics.gravity.y;

        var D = Vy * Vy - 4 * (ay / 2) * (-ki);
        var sol_time = (-Vy + Mathf.Sqrt(D)) / ay;

        return FireController.BombAnchor + Rigidbody.velocity * sol_time + Physics.gravity * sol_time * sol_time / 2;
    }

    public bool IsTargetVisible(Vector3 target)
    {
        var cushionPoint = GetBombPosition(target.y);
#if UNITY_EDITOR
        DebugExtension.DrawPoint(cushionPoint);
#endif

        return Vector3.Distance(cushionPoint, target) <= AimDistanceTolerance 
                && Vector3.Distance(FireController.BombAnchor, target) <= StrikingDistance;
    }

    // Use this for initialization
    void Awake()
    {
        ComponentReference.Init(this);
    }
}
