/*
 * Spawns a smoke prefab at a local-space anchor when the unit is immobilized and removes it after
 * death. SmokeAnchor is turned into a world point with TransformPoint, both for the spawn and for
 * the editor gizmo.
 */
using UnityEngine;

// -------------------------------------------------------------------
// <summary> Instantiate smoke at anchor when immobilized </summary>
public class InstantiateOnImmobilize : MonoBehaviour, IImmobilizeListener, IDeathListener
{
    // ---------------------------------------------------------------
	public GameObject SmokePrefab;
	public GameObject SmokeInstance;
	public Vector3 SmokeAnchor;
	public bool Child = true;
	public float DestroyDelay = 0.5f;

    // ---------------------------------------------------------------
	void OnDrawGizmosSelected()
	{
		Vector3 destPosition = this.gameObject.transform.TransformPoint(SmokeAnchor);
		DebugExtension.DrawPoint(destPosition, 1.0f);
	}

	// ---------------------------------------------------------------

	void IImmobilizeListener.OnImmobilized(bool value)
	{
		// only if not spawned yet
		if(value)
		{
			// Does nothing while SmokeInstance still holds an object, including one assigned in
			// the inspector, so a unit gets one smoke at a time.
			if(! SmokeInstance)
			{
				Vector3 destPosition = this.gameObject.transform.TransformPoint(SmokeAnchor);
    			SmokeInstance = GameObject.Instantiate(SmokePrefab, destPosition, Quaternion.identity) as GameObject;
				if(Child)
				{
					SmokeInstance.transform.parent = gameObject.transform;
				}
			}
		}
	}

	void IDeathListener.OnDeath()
	{
		if(SmokeInstance)
		{
			// DestroyDelay, 0.5 s by default, lets the smoke linger briefly after death.
			Destroy(SmokeInstance, DestroyDelay);
		}
	}
}
