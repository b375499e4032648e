/*
 * Each frame writes two lines from a SpawnMapEditor: units left or added, then money left or
 * spent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnMapCampaignInfo : MonoBehaviour {
    public GameObject EditorObject;
    private SpawnMapEditor Editor { get { return EditorObject.GetComponent<SpawnMapEditor>(); } }

    private void UpdateText() {
        SpawnMapEditor editor = Editor;
        Text text = this.gameObject.GetComponent<Text>();
        
        string newText = string.Empty;
        // A positive limit shows what remains; without one, the first line reads "NO UNIT LIMIT"
        // until a unit is placed and then shows the count.
        if (editor.UnitLimit > 0) {
            newText += "Units left: " + editor.UnitCountLeft;
        }
        else if (editor.UnitCount == 0) {
            newText += "NO UNIT LIMIT";
        }
        else {
            newText += "ADDED UNITS: " + editor.UnitCount;
        }

        newText += "\n";

        // Money follows the same scheme, e.g. with no limit, three units costing 100 each show
        // "MONEY SPENT: 300".
        if (editor.MoneyLimit > 0) {
            newText += "MONEY LEFT: " + editor.MoneyLeft;
        }
        else if (editor.MoneySpent == 0) {
            newText += "NO MONEY LIMIT";
        }
        else {
            newText += "MONEY SPENT: " + editor.MoneySpent;
        }

        text.text = newText;
    }

    private void UpdateEditor() {
    }

    private void Update() {
        UpdateEditor();
        UpdateText();
    }
}
