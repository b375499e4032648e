/*
 * Describes one part of a unit by name, its own GameObject, and defense and weapon info; Awake
 * calls ComponentReference.Init, the only code here that can fill the private fields marked
 * ComponentReference, so reads before Awake get null.
 */
using UnityEngine;

public class UnitPartInfo : MonoBehaviour, IUnitPartInfo
{
    public string _PartName = string.Empty;

    [ComponentReference]
    private IDefenseInfo _DefenseInfo;
    [ComponentReference]
    private IWeaponInfo _WeaponInfo;

    public IDefenseInfo DefenseInfo
    {
        get { return _DefenseInfo; }
    }

    public string PartName
    {
        get { return _PartName; }
    }

    public GameObject PartObject
    {
        get { return gameObject; }
    }

    public IWeaponInfo WeaponInfo
    {
        get { return _WeaponInfo; }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
