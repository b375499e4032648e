/*
 * Sets this object's Text to SelectColor while its SelectableControl is selected, and back to the
 * colour read in Awake when unselected.
 */
using UnityEngine.UI;
using UnityEngine;

public class TextColorOnSelection : OnSelectionBase {
    public Color SelectColor;

    private Text Text { get { return gameObject.GetComponent<Text>(); } }
    private Color OriginalColor;

    protected override void OnSelectionChanged(bool value) {
        if (value) {
            Text.color = SelectColor;
        } else {
            Text.color = OriginalColor;
        }
    }

    private void Awake() {
        // Read in Awake, before the base class subscribes in OnEnable, so the colour is captured
        // before any selection change can replace it.
        OriginalColor = Text.color;
    }
}
