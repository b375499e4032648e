/*
 * Destroys its game object Delay seconds after the death notification arrives.
 */
using UnityEngine;

public class DestroyOnDeath : MonoBehaviour, IDeathListener
{
    public float Delay = 6;

    void IDeathListener.OnDeath()
    {
        Destroy(gameObject, Delay);
    }
}
