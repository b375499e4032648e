/*
 * Logs its rigidbody's speed and spin to the console every frame. Angular velocity is converted
 * from radians per second to revolutions per second by dividing by 2π, so 31.4 rad/s logs about 5
 * rps.
 */
using UnityEngine;

/// <summary>
/// Print debug information about bullet speed and spin rate
/// </summary>
public class BulletDebug : MonoBehaviour
{
    [ComponentReference]
    private Rigidbody Rigidbody;

    #region Unity components
    void Update()
    {
        float speed = Rigidbody.velocity.magnitude;
        float spin = Rigidbody.angularVelocity.magnitude / (2.0f * Mathf.PI);
        Debug.Log("Bullet speed: " + speed + " m/s");
        Debug.Log("Bullet spin: " + spin + " rps");
    }

    #region Component lifetime
    void Awake()
    {
        ComponentReference.Init(this);
    }
    #endregion

    #endregion
}
