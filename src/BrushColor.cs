/*
 * Tints the Image and Text on this object with the assigned brush's colour every frame, also in
 * the editor because of ExecuteInEditMode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BrushColor : MonoBehaviour {
    private Image Image { get { return GetComponent<Image>(); } }
    private Text Text { get { return GetComponent<Text>(); } }
    public SpawnMapBrush Brush;
    private Color Color { get { return Brush._Color; } }
    /// <summary>
    /// Copies only red, green and blue, so each component keeps its own alpha; a missing component
    /// is skipped, and nothing changes while no brush is assigned.
    /// </summary>
    private void UpdateColor() {
        if (Brush != null) {
            Image image = Image;
            if (image != null) {
                Color imageColor = image.color;
                imageColor.r = Color.r;
                imageColor.g = Color.g;
                imageColor.b = Color.b;
                image.color = imageColor;
            }
            Text text = Text;
            if (text != null) {
                Color textColor = text.color;
                textColor.r = Color.r;
                textColor.g = Color.g;
                textColor.b = Color.b;
                text.color = textColor;
            }
        }
    }
    private void Update() {
        UpdateColor();
    }
}
