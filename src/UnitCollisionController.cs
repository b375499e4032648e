using UnityEngine;

/// <summary>
/// Tells this unit's IUnitCollisionListeners when it collides with another unit, the root object
/// tagged "Unit" of the collider that was hit.
/// </summary>
public class UnitCollisionController : MonoBehaviour
{
    [ComponentReferenceList]
    private IUnitCollisionListener[] CollisionListeners;

    void OnCollisionEnter(Collision collision)
    {
        GameObject other = collision.collider.gameObject.transform.root.gameObject;
        if (other.tag != "Unit" || other == transform.root.gameObject)
            return;

        foreach (IUnitCollisionListener listener in this.CollisionListeners)
        {
            listener.OnUnitCollision(other);
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
