/*
 * Holds references to the unit's HUD objects and its health and armour sliders.
 */
using UnityEngine;

using UnityEngine.UI;

public class UnitHUD : MonoBehaviour {
    public GameObject indicatorParent;
    public GameObject healthbarsParent;
    public Slider healthbar;
    public Slider armorbar;
}
