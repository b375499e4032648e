/*
 * Each frame colours a RawImage with UnlockedColor when GameManager reports Level unlocked,
 * otherwise with the colour it had at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorOnLevel : MonoBehaviour {
    public Color UnlockedColor;
    public int Level;

    private RawImage RawImage { get { return gameObject.GetComponent<RawImage>(); } }
    private Color OriginalColor;

    private void UpdateColor() {
        bool unlocked = GameManager.Instance.LevelUnlocked(Level);
        
        if (unlocked) {
            RawImage.color = UnlockedColor;

        } else {
            RawImage.color = OriginalColor;
        }
    }

    private void Update() {
        UpdateColor();
    }

    /// <summary>
    /// Start runs before the first Update, so OriginalColor is set before UpdateColor reads it.
    /// </summary>
    private void Start() {
        OriginalColor = RawImage.color;
    }
}
