using UnityEngine;

// -------------------------------------------------------------------
// Destroy gameObject when die
// -------------------------------------------------------------------

public class UnitDestroyOnDeath : MonoBehaviour, IDeathListener
{
	public float Delay;		// optional delay added


	// IDeathListener
	public void OnDeath()
	{
		// Destroys the whole unit after Delay seconds; zero removes it at the end of the frame.
		Destroy(gameObject, Delay);
	}
}
