/*
 * Deactivates its game object Delay seconds after the death notification, using a coroutine that
 * runs on this component.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DisableOnDeath : MonoBehaviour, IDeathListener
{
    public float Delay = 6;

    void IDeathListener.OnDeath()
    {
        StartCoroutine(DoDisable());
    }

    private IEnumerator DoDisable()
    {
        yield return new WaitForSeconds(Delay);
        gameObject.SetActive(false);
    }
}
