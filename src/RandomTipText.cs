/*
 * At Start, shows Prefix, one tip picked at random, and Suffix in the Text; Tips must not be
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;
public class RandomTipText : MonoBehaviour {

    public Text Text;
    public string[] Tips;

    [Multiline]
    public string Prefix;
    [Multiline]
    public string Suffix;



    void Start() {

        Text.text = Prefix + Tips[Random.Range(0,Tips.Length)] + Suffix;
    }
}
