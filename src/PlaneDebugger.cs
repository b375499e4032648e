/*
 * Draws red speed and altitude labels beside a living plane on screen when Debug is set.
 */
using UnityEngine;

public class PlaneDebugger : MonoBehaviour
{
	public bool Debug;

	[ComponentReference]
	IVehicleController VehicleController;
	[ComponentReference]
	IPlaneController PlaneController;
	[ComponentReference]
	IDeathController DeathController;

	void OnGUI()
	{
		if (!this.Debug)
			return;

		if (DeathController.IsDead)
			return;

		Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);

		// Depth z at or below 4 skips labels for planes behind or very close to the main camera.
		if (screenPos.z <= 4)
			return;

		GUIStyle redStyle = new GUIStyle();
		redStyle.normal.textColor = Color.red;

		// GUI coordinates start at the top, so screen y is flipped. The speed row sits 15 pixels
		// below the altitude row.
		GUI.Label(new Rect(screenPos.x, Screen.height - screenPos.y + 15, screenPos.x + 500, screenPos.y + 30), "Speed: " + VehicleController.Speed, redStyle);
		GUI.Label(new Rect(screenPos.x, Screen.height - screenPos.y, screenPos.x + 500, screenPos.y + 15), "Altitude: " + PlaneController.Altitude, redStyle);
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
