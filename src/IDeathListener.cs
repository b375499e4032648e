/*
 * Callback notified on death with no arguments.
 */
using UnityEngine;

public interface IDeathListener
{
    void OnDeath();
}
