/*
 * Turns the tree about the vertical axis by a random angle once, in the editor or in play, then
 * disables itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rRotate_V3_Trees : MonoBehaviour
{
	
	void _Transform()
	{
		gameObject.transform.Rotate(Vector3.up, Random.Range(0f, 360f));
		// Re-enabling runs OnEnable, which adds another random turn to the current heading.
		enabled = false;
	}
	
	void Start()
	{
		_Transform();
	}
	
	void Update()
	{
	}
	
	void OnEnable()
	{
		_Transform();
	}
}
