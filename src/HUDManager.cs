/*
 * Owns a full-screen panel under the scene's Canvas and places per-unit HUD elements on it, each
 * with a UIBillboard aimed at its target object. The instance is found by name or built on demand.
 * Building it needs an object named Canvas to exist, because the panel is parented to it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HUDManager : MonoBehaviour
{
	private static GameObject _Instance;
	public GameObject CanvasPanel;
	public Dictionary<GameObject, GameObject> AllControls;
	public bool ShowExtraInfo;

	public static GameObject CreateHUDManager()
	{
		GameObject manager = new GameObject();
		manager.name = "HUDManager";
		HUDManager hudManager = manager.AddComponent<HUDManager>();
		GameObject canvas = GameObject.Find("Canvas");

		// Anchors from 0 to 1 with zero offsets stretch the panel to fill the whole canvas.
		GameObject hudPanel = new GameObject("HUDPanel", typeof(RectTransform));
		hudPanel.transform.parent = canvas.transform;
		RectTransform hudRect = (RectTransform)hudPanel.transform;
		hudRect.parent = canvas.transform;
		hudRect.anchorMin = new Vector2(0, 0);
		hudRect.anchorMax = new Vector2(1, 1);
		hudRect.offsetMin = new Vector2(0, 0);
		hudRect.offsetMax = new Vector2(0, 0);
		hudManager.CanvasPanel = hudPanel;

		return manager;

	}

	public static GameObject InstanceObject
	{
		get
		{
			if (_Instance == null) {
				_Instance = GameObject.Find ("HUDManager");
				if (_Instance == null) {
					_Instance = CreateHUDManager ();
				}
			}
			return _Instance;
		}
	}

	public static HUDManager Instance {
		get{ return InstanceObject.GetComponent<HUDManager>(); }
	}

	public UnitHUD CreateElement(GameObject g, UnitHUD prefab)
	{
		// The target g must have an IUnitIndicator component and the prefab must have a
		// UIBillboard. The indicator's anchor offset is copied to the billboard before Init runs.
		UnitHUD hUD = Instantiate(prefab, CanvasPanel.transform);
		IUnitIndicator indicator = g.GetComponent<IUnitIndicator> ();

		UIBillboard billboard = hUD.GetComponent<UIBillboard>();
		billboard.AnchorOffset = indicator.AnchorOffset;
		billboard.target = g;
		billboard.Init ();

		hUD.transform.parent = CanvasPanel.transform;
		hUD.transform.localPosition = Vector3.zero;
		// After parenting, the element is reset to the panel's origin and given a scale of 3 on x
		// and y, with z left at 1.
		hUD.transform.localScale = new Vector3 (3.0f, 3.0f, 1.0f);

		return hUD;
	}

	public void ToggleShowExtraInfo()
	{
		ShowExtraInfo = ! ShowExtraInfo;
	}

	public void ShowElement (GameObject ui)
	{
		ui.SetActive (true);
	}

	public void HideElement (GameObject ui)
	{
		ui.SetActive (false);
	}

	void Awake ()
	{
		AllControls = new Dictionary<GameObject, GameObject> ();
	}

	public void ToggleHealthbars()
	{
		// Health bar visibility is held by IndicatorManager, so this call only forwards the
		// toggle.
		IndicatorManager.Instance.ToggleHealthbars();
	}


}
