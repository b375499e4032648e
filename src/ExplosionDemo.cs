/*
 * Helper for trying out explosions. OnGUI draws one button per Explosions prefab to choose which
 * one spawns, and each left click instantiates that prefab where a ray from the main camera
 * through the mouse hits a collider.
 */
using UnityEngine;

public class ExplosionDemo : MonoBehaviour 
{
    public GameObject[] Explosions;
    GameObject currentExplosion;

    void OnGUI()
    {
        foreach (GameObject explosion in Explosions)
        {
            if (GUILayout.Button(explosion.name))
            {
                currentExplosion = explosion;
            }
        }
    }
    // Use this for initialization
    void Awake ()
    {
        currentExplosion = Explosions[0];
    }
    
    // Update is called once per frame
    void Update () 
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // The explosion is offset one unit along the surface normal and uses the prefab's
                // own rotation.
                GameObject explosion = (GameObject)Instantiate(currentExplosion, hit.point + hit.normal, currentExplosion.transform.rotation);
            }
        }
    }
}
