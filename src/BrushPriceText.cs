/*
 * Shows a brush's cost, prefixed by a label, on the Text component of the same object. It
 * refreshes every frame, in the editor as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class BrushPriceText : MonoBehaviour
{
    public SpawnMapBrush Brush;

    public string LabelPrefix = "COST: ";

    public Text Text { get { return gameObject.GetComponent<Text>(); } }

    void UpdateText()
    {
        // The Text component is looked up again on every access.
        if (Text != null && Brush != null)
            Text.text = LabelPrefix + Brush.Cost;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateText();
    }
}
