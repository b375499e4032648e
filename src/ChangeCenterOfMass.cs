/*
 * Keeps a Rigidbody's center of mass at its recorded default plus Correction, in edit mode too:
 * Awake runs ComponentReference.Init, Start records the default, Update reapplies the sum each
 * frame, and a yellow gizmo box marks it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChangeCenterOfMass : MonoBehaviour
{
    public Vector3 Correction;

    Vector3 DefaultCenterOfMass;

    [ComponentReference]
    Rigidbody Rigidbody;

    private void Update()
    {
        if (Rigidbody == null)
        {
            return;
        }
        // Built from the stored default each frame, so Correction never accumulates.
        Rigidbody.centerOfMass = DefaultCenterOfMass + Correction;
    }

    void Start()
    {
        if (Rigidbody == null)
        {
            return;
        }
        DefaultCenterOfMass = Rigidbody.centerOfMass;
    }

    void OnDrawGizmos()
    {
        if (Rigidbody == null)
        {
            return;
        }

        DebugExtension.DrawBox(Rigidbody.centerOfMass, new Vector3(0.5f, 0.5f, 0.5f), transform, Color.yellow, 0, true);
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
