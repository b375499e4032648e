/*
 * Each frame, shows every object in AdminControls and hides every object in HideControls while the
 * game manager reports admin mode, and does the reverse otherwise.
 */
using UnityEngine;

public class AdminOnly : MonoBehaviour
{
    public GameObject[] AdminControls;
    public GameObject[] HideControls;
    
	void Update()
    {
        // Read on every Update, so a change in admin status shows up within one frame.
        bool isAdmin = GameManager.Instance.IsAdmin;
        if (AdminControls != null)
        {
            foreach(var go in AdminControls)
            {
                go.SetActive(isAdmin);
            }
        }
        if (HideControls != null)
        {
            foreach(var go in HideControls)
            {
                go.SetActive(!isAdmin);
            }
        }
    }
}
