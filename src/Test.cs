/*
 * Logs, once when the scene starts, the name of every loaded object and asset of type
 * ExplodeOnUnitCollision.
 */
using UnityEngine;

public class Test : MonoBehaviour {



    // Use this for initialization
    void Start () {
        var assets = FindObjectsOfTypeIncludingAssets(typeof(ExplodeOnUnitCollision));
        Debug.Log("All found assets:");
        for (int i = 0; i < assets.Length; i++) {
            Debug.Log("Asset: " + assets[i].name);
        }
    }


}
