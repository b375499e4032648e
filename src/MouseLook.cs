/*
 * Turns this transform from mouse input each frame: the X axis yaws and the Y axis pitches, either
 * both together or one alone depending on axes. Start freezes any Rigidbody's rotation so physics
 * does not fight the look.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour 
{
    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }

    public RotationAxes axes = RotationAxes.MouseXAndY;

    /// <summary>
    /// Pitch is accumulated here instead of read back from localEulerAngles, which reports 0 to 360
    /// and would not clamp correctly against -60 to 60.
    /// </summary>
    private float rotationY = 0F;

	// Settings-block
    public float sensitivityX = 15F;
    public float sensitivityY = 15F;
    public float minimumX = -360F;
    public float maximumX = 360F;
    public float minimumY = -60F;
    public float maximumY = 60F;
    // end of Settings-block

    void Update ()
    {
        if (axes == RotationAxes.MouseXAndY)
        {
            float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;

            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            // Example: rotationY 55 plus input 1 times 15 gives 70, clamped to 60; it is negated
            // below because a positive X rotation tilts the view down.
            rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

            transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
        }
        else if (axes == RotationAxes.MouseX)
        {
            transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

            transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
        }
    }

    void Start ()
    {
		if (GetComponent<Rigidbody>())
	        GetComponent<Rigidbody>().freezeRotation = true;
    }
}
