/*
 * Stores the unit to respawn from and turns the local respawn offset and direction into world
 * space through that unit's transform.
 */
using UnityEngine;

public class RespawnBase : MonoBehaviour, IRespawnBase
{
    public Vector3 _RespawnPosition;
    public GameObject _BaseUnit;
    public Vector3 _RespawnDirection = Vector3.forward;

    public GameObject BaseUnit { get { return _BaseUnit; } private set { _BaseUnit = value; } }
    /// <summary>
    /// Without a base unit, both position and direction return Vector3.zero.
    /// </summary>
    public Vector3 RespawnPosition { get { return BaseUnit != null ? BaseUnit.transform.TransformPoint(_RespawnPosition) : Vector3.zero; } }
    public Vector3 RespawnDirection { get { return BaseUnit != null ? BaseUnit.transform.TransformDirection(_RespawnDirection) : Vector3.zero; } }

    public bool BaseAlive
    {
        get
        {
            if (BaseUnit == null) return false;

            var death = BaseUnit.GetComponent<IDeathController>();

            // A base with no death controller counts as alive.
            return death == null || !death.IsDead;
        }
    }

    public void SetBaseUnit(GameObject unit)
    {
        BaseUnit = unit;
    }
}
