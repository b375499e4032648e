/*
 * Mirrors another object's Text into this object's Text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextCopyFromOther : MonoBehaviour
{
    public GameObject CopySource;

    private Text CopySourceText
    {
        get
        {
            return CopySource.GetComponent<Text>();
        }
    }
    
    private Text Text
    {
        get
        {
            return gameObject.GetComponent<Text>();
        }
    }

    void UpdateText()
    {
        Text.text = CopySourceText.text;
    }

    /// <summary>
    /// LateUpdate runs after all Update calls, so changes made to the source during Update appear
    /// in the same frame.
    /// </summary>
    void LateUpdate()
    {
        UpdateText();
    }
}
