/*
 * Schedules its GameObject for destruction DestroyDelay seconds after Start, five seconds by
 * default.
 */
using UnityEngine;

/// <summary>
/// Destroy game object after a while
/// </summary>
public class DestroyAfterDelay : MonoBehaviour
{
    public float DestroyDelay = 5.0f;           // How long should we wait before destroying

    #region Unity components
    void Start()
    {
        Destroy(gameObject, DestroyDelay);
    }
    #endregion
}
