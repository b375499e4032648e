/*
 * Colours the Text on this object with NormalColor while the watched Selectable is interactable
 * and with DisabledColor otherwise, first applied in the base Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextColorOnInteractable : OnInteractableBase {
    public Color NormalColor;
    public Color DisabledColor;

    private Text Text { get { return gameObject.GetComponent<Text>(); } }

    protected override void OnInteractableChanged(bool value) {
        if (value) {
            Text.color = NormalColor;
        } else {
            Text.color = DisabledColor;
        }
    }
}
