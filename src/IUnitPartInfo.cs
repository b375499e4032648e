using UnityEngine;

/// <summary>
/// One part of a unit: a named object that is a target of its own, with its defense and weapon info.
/// </summary>
public interface IUnitPartInfo
{
    string PartName { get; }

    GameObject PartObject { get; }

    IDefenseInfo DefenseInfo { get; }

    IWeaponInfo WeaponInfo { get; }
}
