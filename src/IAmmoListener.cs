/*
 * Callback notified of ammunition supply with a bool value.
 */
using UnityEngine;

public interface IAmmoListener
{
    void OnAmmoSupply(bool value);
}
