/*
 * Describes a unit as a single part of itself: the IUnitInfo side lists parts and bonuses, and the
 * IUnitPartInfo side reports this object with no part name. All lookups query components on each
 * access rather than caching them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleUnitInfo : MonoBehaviour, IUnitInfo, IUnitPartInfo {

    #region IUnitInfo implementation

    public IEnumerable<IUnitPartInfo> Parts {
        // GetComponentsInChildren includes this object, so this component appears in its own
        // Parts.
        get { return gameObject.GetComponentsInChildren<IUnitPartInfo>(); }
    }

    public IEnumerable<IBonusInfo> Bonuses {
        get { return gameObject.GetComponents<IBonusInfo>(); }
    }

    [ComponentReference]
    IDeathController DeathController;
    [ComponentReference]
    IDamageController DamageController;

    #endregion

    #region IUnitPartInfo implementation

    public string PartName {
        get { return string.Empty; }
    }

    public GameObject PartObject {
        get { return gameObject; }
    }

    public IDefenseInfo DefenseInfo {
        get { return gameObject.GetComponent<IDefenseInfo>(); }
    }

    public IWeaponInfo WeaponInfo {
        get {
            // Returns the first weapon component not marked HideInfo, or null when there is none.
            var comps = gameObject.GetComponents<IWeaponInfo>();
            foreach (var c in comps) {
                if (!c.HideInfo) return c;
            }
            return null;
        }
    }

    #endregion



    void Awake() {
        ComponentReference.Init(this);
    }




}
