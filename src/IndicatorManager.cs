/*
 * Keeps, for each unit object, one HUD group made through HUDManager plus activity and bonus
 * indicators inside it, caching all of them in dictionaries keyed by the unit. Each getter creates
 * an entry on a miss and rebuilds it when Unity has destroyed the cached object, so callers pass
 * only the unit and the indicator kind. Bonus indicators replay a DOTween scale-up each time they
 * are set. Health bar visibility is one flag, applied to new groups and pushed to existing ones
 * when toggled.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using UnityEngine.UI;
using Pathfinding;
using DG.Tweening;

public class IndicatorManager : MonoBehaviour
{
	private static GameObject _Instance;
	[FormerlySerializedAs("armorSprite")]
	public Sprite ArmourBonusSprite;
	[FormerlySerializedAs("fireSprite")]
	public Sprite FireBonusSprite;
	[FormerlySerializedAs("repairSprite")]
	public Sprite RepairSprite;
	[FormerlySerializedAs("resupplySprite")]
	public Sprite ResupplySprite;
	[FormerlySerializedAs("fuelSprite")]
	public Sprite FuelSprite;
	public Sprite TakeOverSprite;
	public UnitHUD IndicatorGroupPrefab;
	public GameObject ActivityIndicatorPrefab;
	public GameObject BonusIndicatorPrefab;
	
	private Dictionary<GameObject, UnitHUD > ActivityGroups;
	private Dictionary<GameObject, Dictionary <ActivityIndicator, GameObject> > ActivityIndicators;
	private Dictionary<GameObject, Dictionary <BonusIndicator, GameObject> > BonusIndicators;
	private bool HealthbarsVisible;

	public static GameObject InstanceObject
	{
		// Unlike the other managers, this instance is only looked up by name and never created, so
		// a scene object named IndicatorManager must exist; otherwise this returns null.
		get
		{
			if (_Instance == null) {
				_Instance = GameObject.Find ("IndicatorManager");
			}
			return _Instance;
		}
	}
	
	public static IndicatorManager Instance {
		get{ return InstanceObject.GetComponent<IndicatorManager>(); }
	}

	private UnitHUD GetIndicatorGroup(GameObject g)
	{
		UnitHUD indicatorGroup;
		// On a miss, a group is created through HUDManager, given the current health bar
		// visibility and cached.
		if (!ActivityGroups.TryGetValue (g, out indicatorGroup)) {
			HUDManager hUDManager = HUDManager.Instance;
			indicatorGroup = hUDManager.CreateElement(g, IndicatorGroupPrefab);
			indicatorGroup.healthbarsParent.SetActive(HealthbarsVisible);
			indicatorGroup.transform.localPosition = Vector3.zero;
			ActivityGroups.Add (g, indicatorGroup);
		}
		// Unity's == makes a destroyed group compare null, so the stale entry is replaced by a
		// freshly built one set up the same way.
		if(indicatorGroup == null)
		{
			ActivityGroups.Remove (g);
			HUDManager hUDManager = HUDManager.Instance;
			indicatorGroup = hUDManager.CreateElement(g, IndicatorGroupPrefab);
			indicatorGroup.healthbarsParent.SetActive(HealthbarsVisible);
			indicatorGroup.transform.localPosition = Vector3.zero;
			ActivityGroups.Add (g, indicatorGroup);
		}
		return indicatorGroup;
	}

	private GameObject GetAtivityIndicator(GameObject g, ActivityIndicator activity)
	{
		UnitHUD indicatorGroup = GetIndicatorGroup (g);

		Dictionary <ActivityIndicator, GameObject> indicators;
		// Each unit's inner dictionary is created on first use.
		ActivityIndicators.TryGetValue (g, out indicators);
		if (indicators == null) {
			indicators = new Dictionary<ActivityIndicator, GameObject>();
			ActivityIndicators.Add (g, indicators);
		}


		GameObject indicator;
		if (! indicators.TryGetValue (activity, out indicator)) {
			indicator = Instantiate(ActivityIndicatorPrefab, indicatorGroup.indicatorParent.transform);
			indicator.transform.localScale = new Vector3(1, 1, 1);
			indicator.transform.localPosition = Vector3.zero;
			HUDActivityIndicator activityIndicator = indicator.GetComponent <HUDActivityIndicator>();
			activityIndicator.Activity = activity;
			indicators.Add (activity, indicator);
		}
		// Covers an indicator Unity has destroyed: the dead entry is removed and rebuilt under the
		// same activity key.
		if (indicator == null) {
			indicators.Remove (activity);
			indicator = Instantiate(ActivityIndicatorPrefab, indicatorGroup.indicatorParent.transform);
			indicator.transform.localScale = new Vector3(1, 1, 1);
			indicator.transform.localPosition = Vector3.zero;
			HUDActivityIndicator activityIndicator = indicator.GetComponent <HUDActivityIndicator>();
			activityIndicator.Activity = activity;
			indicators.Add (activity, indicator);
		}
		return indicator;
	}
	
	public void HideAllActivity(GameObject g)
	{
		// This goes through the group getter, so it creates a group for a unit that has none
		// before hiding it.
		UnitHUD indicatorGroup = GetIndicatorGroup (g);
		// Hides every indicator at once by scaling the group to zero rather than deactivating it.
		indicatorGroup.transform.localScale = new Vector3 (0, 0, 0);
	}

	public void SetActivity(GameObject g, ActivityIndicator activity, bool value)
	{
		GameObject indicator = GetAtivityIndicator (g, activity);
		HUDActivityIndicator activityIndicator = indicator.GetComponent <HUDActivityIndicator>();

		activityIndicator.SetActivityValue (value);
	}

	public void SetHealthbars(GameObject g, float hpVal, float armorVal)
	{
		UnitHUD indicatorGroup = GetIndicatorGroup (g);

		indicatorGroup.healthbar.value = hpVal;
		indicatorGroup.armorbar.value = armorVal;
		// Each fill rect is shown only for positive values. For example, an armour value of 0
		// hides the armour fill, while 0.1 shows it.
		indicatorGroup.armorbar.fillRect.gameObject.SetActive (armorVal > 0);
		indicatorGroup.healthbar.fillRect.gameObject.SetActive (hpVal > 0);
	}

	private GameObject GetBonusIndicator(GameObject g, BonusIndicator bonus)
	{
		UnitHUD indicatorGroup = GetIndicatorGroup (g);
		
		Dictionary <BonusIndicator, GameObject> indicators;
		BonusIndicators.TryGetValue (g, out indicators);
		if (indicators == null) {
			indicators = new Dictionary<BonusIndicator, GameObject>();
			BonusIndicators.Add (g, indicators);
		}

		GameObject indicator;
		indicators.TryGetValue (bonus, out indicator);
		// A null lookup covers both a missing entry and a destroyed object; a destroyed one is
		// removed first, as on the activity path.
		if(indicator == null) {
			indicators.Remove (bonus);
			HUDManager hUDManager = HUDManager.Instance;
			indicator = Instantiate(BonusIndicatorPrefab, indicatorGroup.indicatorParent.transform);
			indicator.transform.localScale = new Vector3(1, 1, 1);
			indicator.transform.localPosition = Vector3.zero;
			HUDBonusIndicator bonusIndicator = indicator.GetComponent <HUDBonusIndicator>();
			bonusIndicator.Bonus = bonus;
			indicators.Add (bonus, indicator);
		}

		// Runs on every call, even for an existing indicator, so each SetBonus replays the
		// half-second scale from zero to one.
		indicator.transform.localScale = Vector3.zero;
		indicator.transform.DOScale(1.0f, 0.5f);
		return indicator;
	}

	public void SetBonus(GameObject g, BonusIndicator bonus, float value)
	{
		GameObject indicator = GetBonusIndicator (g, bonus);
		HUDBonusIndicator bonusIndicator = indicator.GetComponent <HUDBonusIndicator>();
		
		bonusIndicator.SetBonusValue (value);
	}

	void Awake ()
	{
		ActivityGroups = new Dictionary<GameObject, UnitHUD> ();
		ActivityIndicators = new Dictionary<GameObject, Dictionary <ActivityIndicator, GameObject> > ();
		BonusIndicators = new Dictionary<GameObject, Dictionary <BonusIndicator, GameObject> > ();
	}

	public void OnHealthbarsVisibleChange()
	{
		foreach (KeyValuePair<GameObject, UnitHUD> activityGroup in ActivityGroups) {
			UnitHUD indicatorGroup = activityGroup.Value;
			// Skips groups that Unity has destroyed but leaves their entries in the dictionary,
			// where GetIndicatorGroup later replaces them.
			if (indicatorGroup != null) {
				indicatorGroup.healthbarsParent.SetActive (HealthbarsVisible);
			}
		}
	}

	public void ToggleHealthbars()
	{
		// Flips the shared flag and applies it to every existing group.
		HealthbarsVisible = ! HealthbarsVisible;
		OnHealthbarsVisibleChange ();
	}

}
