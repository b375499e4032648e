/*
 * Swaps a Button's normal and highlighted colours to the Select colours while its
 * SelectableControl is selected, and restores the ones stored in Awake when it is unselected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonColorOnSelection : OnSelectionBase {
    public Color SelectHighlightedColor;
    public Color SelectNormalColor;
    
    private Button Button { get { return gameObject.GetComponent<Button>(); } }

    private Color OriginalNormalColor;
    private Color OriginalHighlightedColor;

    /// <summary>
    /// ColorBlock is a struct, so the copy is edited and then assigned back for the change to take
    /// effect.
    /// </summary>
    protected override void OnSelectionChanged(bool value) {
        Button button = Button;
        ColorBlock colors = button.colors;
        
        if (value) {
            colors.normalColor = SelectNormalColor;
            colors.highlightedColor = SelectHighlightedColor;
        }
        else {
            colors.normalColor = OriginalNormalColor;
            colors.highlightedColor = OriginalHighlightedColor;
        }

        button.colors = colors;
    }

    /// <summary>
    /// Awake runs before the base class subscribes in OnEnable, so the originals are stored before
    /// any selection callback can overwrite them.
    /// </summary>
    private void Awake() {
        Button button = Button;

        ColorBlock colors = button.colors;
        OriginalNormalColor = colors.normalColor;
        OriginalHighlightedColor = colors.highlightedColor;
    }
}
