using UnityEngine;
using System.Collections;

// -------------------------------------------------------------------
// Die after some delay
// -------------------------------------------------------------------

public class DieAfterDelay : MonoBehaviour
{
	// ---------------------------------------------------------------
	public float Delay = 2.0f;
	/// <summary>
	/// When set, the delay is anywhere between 0 and Delay, for example 2.0 scaled by 0.3 gives 0.6
	/// seconds.
	/// </summary>
	public bool RandomDelay;		// scale delay by random factor (0-1)

    // interface components
    [ComponentReference] private IDeathController DeathController;
    // ---------------------------------------------------------------

	// do die after delay
	private IEnumerator DoDieAfterDelay()
	{
		// yield delay
		float delay = Delay;
		if(RandomDelay)
		{
			delay *= UnityEngine.Random.Range(0.0f, 1.0f);
		}
		// A zero delay still waits one frame before Die is called.
		yield return new WaitForSeconds(delay);

		// die
		DeathController.Die();
	}


	// -------------------------------------------------------

	void Start()
	{
		// start die after delay coroutine
		StartCoroutine(this.DoDieAfterDelay());
	}


	void Awake()
	{
        ComponentReference.Init(this);
	}
}
