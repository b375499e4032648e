/*
 * When its object is hit by a bullet, schedules the object's destruction after DestroyDelay
 * seconds. It can also make the rigidbody kinematic and hide the renderer at once.
 */
using UnityEngine;

/// <summary>
/// On bullet hit, destroy game object after a short time
/// </summary>
public class DestroyOnBulletCollision : MonoBehaviour, IBulletCollisionListener
{
    public bool MakeKinematic;
    public bool _HideAfeterCollision = false;
    public float DestroyDelay = 1.5f;           // Time until destroying the game object

    public Rigidbody Rigidbody;                 // Rigidbody attached to this gameobject (for smoothing)
    /// <summary>
    /// Must be assigned when _HideAfeterCollision is set, because it is not looked up
    /// automatically.
    /// </summary>
    public Renderer Renderer;

    // On hit, destroy this game object after a while
    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        Destroy(gameObject, DestroyDelay);

        // When collided, make the rigidbody kinematic (if desired)
        if (MakeKinematic && Rigidbody != null)
            Rigidbody.isKinematic = true;

        // Hide after collision
        if (_HideAfeterCollision)
            Renderer.enabled = false;
    }
    #region Component lifetime
    void Awake()
    {
        // Falls back to the Rigidbody on this GameObject when none is assigned in the inspector.
        if (Rigidbody == null)
            Rigidbody = gameObject.GetComponent<Rigidbody>();
    }
    #endregion
}
