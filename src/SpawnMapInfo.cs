/*
 * Each frame, copies the spawn map editor's unit count and money spent into this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnMapInfo : MonoBehaviour
{
    public GameObject EditorObject;

    private SpawnMapEditor Editor
    {
        get
        {
            // This is looked up on every access, so EditorObject must carry a SpawnMapEditor.
            return EditorObject.GetComponent<SpawnMapEditor>();
        }
    }

    void UpdateText()
    {
        var editor = Editor;
        var text = gameObject.GetComponent<Text>();
        text.text = "UNITS ADDED: " + editor.UnitCount + "\nMONEY SPENT: " + editor.MoneySpent;
    }

    void UpdateEditor()
    {
        
    }

    void Update()
    {
        UpdateEditor();
        UpdateText();
    }
}
