/*
 * Sets the attached camera's aspect ratio once at Start, in edit mode as well as play mode.
 */
using UnityEngine;
 
[ExecuteInEditMode]
public class CameraAspectRatio : MonoBehaviour
{
    public float AspectRatio = 1.0f;

	void Start()
    {
        Camera camera = gameObject.GetComponent<Camera>();
        camera.aspect = AspectRatio;
    }
}
