/*
 * Sets an Image, or a RawImage when there is no Image, to SelectColor while selected and back to
 * its starting colour when unselected.
 */
using UnityEngine.UI;
using UnityEngine;

public class ImageColorOnSelected : OnSelectionBase {
    public Color SelectColor;

    private Image Image { get { return gameObject.GetComponent<Image>(); } }
    private RawImage RawImage { get { return gameObject.GetComponent<RawImage>(); } }

    private Color OriginalColor;

    /// <summary>
    /// The Image takes precedence and a RawImage is used only when no Image exists.
    /// </summary>
    protected override void OnSelectionChanged(bool value) {
        Image image = Image;
        RawImage rawImage = RawImage;

        if (image != null) {
            if (value) {
                image.color = SelectColor;
            } else {
                image.color = OriginalColor;
            }
        } else {
            if (value) {
                rawImage.color = SelectColor;
            } else {
                rawImage.color = OriginalColor;
            }
        }
    }

    /// <summary>
    /// Makes the same Image-first choice as OnSelectionChanged, so OriginalColor comes from the
    /// component that later gets tinted; this runs before the base class subscribes in OnEnable.
    /// </summary>
    private void Awake() {
        Image image = Image;
        RawImage rawImage = RawImage;

        if (image != null) {
            OriginalColor = image.color;
        } else {
            OriginalColor = rawImage.color;
        }
    }
}
