/*
 * Tracks which team units have camera anchors and switches the view between a free-flying camera
 * and an orbit camera attached to a unit. RegisterUnitCamera and RemoveUnitCamera keep per-team
 * sets indexed by team, camera group and unit type. The Switch methods read those sets to pick a
 * team, then a unit type, then that type's least recently shown unit by LastCameraTime. While not
 * loading, each Update smooths keyboard, mouse and wheel axes into deltas, feeds them to the
 * current ICameraPerspective and copies its pose onto CameraObject. Awake must build the
 * dictionaries before any registration, and every switch calls ExitPerspective on the camera Start
 * created.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CameraManager : MonoBehaviour {
	// Static

	static private CameraManager _Instance = null;
	static private GameObject _InstanceObject;

	/// <summary>
	/// Looks up a scene object named "CameraManager" and caches its component; returns null while
	/// no such object exists and repeats the search on each access until one is found.
	/// </summary>
	static public CameraManager Instance {
		get {
			if (_Instance == null) {
				_InstanceObject = GameObject.Find ("CameraManager");
				if (_InstanceObject != null) {
					_Instance = _InstanceObject.GetComponent<CameraManager>();
				}
			}
			return _Instance;
		}
	}

	// Perspectives to camera types

	public enum PerspectiveIdent
	{
		ThirdPerson,
		FirstPerson
	}

	// Group camera mode

	public enum CameraGroupIdent
	{
		/// <summary>
		/// MinValue and MaxValue alias the first and last groups, so sorting by numeric value runs
		/// from Aircraft to Other.
		/// </summary>
		MinValue = 1,
		Aircraft = 1,
		Tank = 2,
		AntiTankAndDestroyer = 3,
		SpecialUnit = 4,
		Artillery = 5,
		AntiAir = 6,
		Building = 7,
		Other = 8,
		MaxValue = 8
	}

	// Public settings

	public GameObject CameraObject;
	/// <summary>
	/// Every unit switch sets UseUnitCamera and clears the other two, and SwitchFreeCamera does the
	/// reverse; UseUnitCamera also changes how the next switch picks its team.
	/// </summary>
	public bool UseFreeCamera, UseUnitCamera, UseUnitGroupCamera;
	public PerspectiveIdent CurrentPerspectiveIdent;
	public GameTeam CurrentTeam;
	/// <summary>
	/// Last unit shown for each team, null until that team is first switched to.
	/// </summary>
	public Dictionary<GameTeam, GameObject> CurrentUnit;
	/// <summary>
	/// Emptied type sets stay as keys after removal, so the search loops test Count as well as
	/// ContainsKey.
	/// </summary>
	public Dictionary<GameTeam, Dictionary<UnitType, HashSet<GameObject>>> UnitTypeUnits;
	/// <summary>
	/// A team is only switched to when its set here is non-empty.
	/// </summary>
	public Dictionary<GameTeam, HashSet<GameObject>> TeamCount;
	public Dictionary<GameTeam, Dictionary<CameraGroupIdent, HashSet<GameObject>>> GroupIdentCount;
	/// <summary>
	/// Switching picks the smallest stamp, so units of a type are visited in least-recently-shown
	/// order.
	/// </summary>
	public Dictionary<GameObject, float> LastCameraTime;

	// Input configuration

	public float PositionSpeed = 1.0f;
	public float RotationSpeed = 2.0f;
	public float ZoomSpeed = 100f;
	public float PositionSmoothAmount = 0.5f;
	public float ZoomSmoothAmount = 0.5f;

	// Private camera

	private ICameraPerspective CurrentCamera;
	public Dictionary<GameObject, Dictionary<PerspectiveIdent, ICameraAnchor>> UnitCameras;
	/// <summary>
	/// First perspective registered for each unit, used when the unit lacks the current
	/// perspective.
	/// </summary>
	public Dictionary<GameObject, PerspectiveIdent> DefaultUnitCameras;

	// Sorting & comparing

	private class UnitTypeComparer : IComparer<UnitType> {
		/// <summary>
		/// Compares only camera groups, so two types of one group compare equal and Array.Sort
		/// leaves their relative order unspecified.
		/// </summary>
		public int Compare (UnitType u, UnitType v) {
			CameraGroupIdent ug = CameraManager.GetCameraGroupIdent (u);
			CameraGroupIdent vg = CameraManager.GetCameraGroupIdent (v);

			if (ug < vg) { return -1; } else if (ug > vg) { return 1; } else { return 0; }
		}
	}

	/// <summary>
	/// Units whose root lacks IUnitClass rank as Other, after every other group.
	/// </summary>
	private class UnitOrderingComparer : IComparer<GameObject> {
		public int Compare (GameObject g, GameObject h) {
			CameraGroupIdent ug = CameraManager.GetCameraGroupIdent (g);
			CameraGroupIdent vg = CameraManager.GetCameraGroupIdent (h);

			if (ug < vg) { return -1; } else if (ug > vg) { return 1; } else { return 0; }
		}
	}

	// Camera functions

	public void SwitchFreeCamera() {
		// A new free camera is built on every switch rather than reused.
		CurrentCamera.ExitPerspective();
		CurrentCamera = CreateFreeCamera();
		CurrentCamera.EnterPerspective();

		UseFreeCamera = true;
		UseUnitCamera = false;
	}

	/// <summary>
	/// The unit must be registered, or the UnitCameras lookup throws; CurrentPerspectiveIdent is
	/// left unchanged, so the preferred perspective applies again to the next unit.
	/// </summary>
	public void SwitchUnitCamera(GameObject unit) {
		CurrentUnit[CurrentTeam] = unit;
		PerspectiveIdent perspective = CurrentPerspectiveIdent;
		if (!UnitCameras[unit].ContainsKey(perspective)) {
			perspective = DefaultUnitCameras[unit];
		}

		CurrentCamera.ExitPerspective();
		CurrentCamera = CreateUnitCamera(UnitCameras[unit][perspective]);
		CurrentCamera.EnterPerspective();

		// Stamping this unit puts it last among its type for later picks.
		LastCameraTime[unit] = Time.unscaledTime;
	}

	/// <summary>
	/// Unlike GetCameraGroupIdent there is no null check, so the root must carry IUnitClass.
	/// </summary>
	private static UnitType GetUnitType(GameObject unit) {
		GameObject unitRoot = unit.transform.root.gameObject;
		return unitRoot.GetComponent<IUnitClass>().UnitType;
	}

	private static CameraGroupIdent GetCameraGroupIdent(GameObject unit) {
		IUnitClass unitClass = unit.transform.root.GetComponent<IUnitClass>();
		if (unitClass == null) {
			return CameraGroupIdent.Other;
		}
		return GetCameraGroupIdent(unitClass.UnitType);
	}

	/// <summary>
	/// Types not listed fall into Other.
	/// </summary>
	private static CameraGroupIdent GetCameraGroupIdent(UnitType unitType) {
		switch (unitType) {
		case UnitType.AntiAirGun:
		case UnitType.AntiAirTruck:
			return CameraGroupIdent.AntiAir;
		case UnitType.AntiTank:
		case UnitType.TankDestroyer:
		case UnitType.HeavyTankDestroyer:
			return CameraGroupIdent.AntiTankAndDestroyer;
		case UnitType.Artillery:
		case UnitType.HeavyArtillery:
			return CameraGroupIdent.Artillery;
		case UnitType.DiveBomber:
		case UnitType.FighterPlane:
			return CameraGroupIdent.Aircraft;
		case UnitType.LightTank:
		case UnitType.MediumTank:
		case UnitType.HeavyTank:
		case UnitType.SuperHeavyTank:
		case UnitType.UltraHeavyTank:
			return CameraGroupIdent.Tank;
		case UnitType.ArtilleryTruck:
		case UnitType.OfficerCar:
		case UnitType.ArtilleryTank:
		case UnitType.SpecialWeapon:
		case UnitType.TrackedMine:
		case UnitType.LightFireTank:
			return CameraGroupIdent.SpecialUnit;
		case UnitType.MilitaryBase:
		case UnitType.MilitaryBunker:
		case UnitType.AirportBase:
			return CameraGroupIdent.Building;
		default:
			return CameraGroupIdent.Other;
		}
	}

	/// <summary>
	/// Steps through the team's unit types in group order by change (+1 next, -1 previous) and
	/// shows the reached type's least recently shown unit. With a unit camera active, each call
	/// moves to the other team whenever it has units, so repeated presses alternate teams; from the
	/// free camera the team is kept unless it is empty. Example: viewing a Blue tank while Red has
	/// units makes the team Red, and the search starts from Red's current unit type.
	/// </summary>
	private void DoSwitchUnitCamera(int change) {
		GameObject oldUnit = CurrentUnit[CurrentTeam];
		GameTeam otherTeam = (CurrentTeam == GameTeam.TeamBlue) ? GameTeam.TeamRed : GameTeam.TeamBlue;

		if (UseUnitCamera) {
			if (TeamCount[otherTeam].Count > 0) {
				CurrentTeam = otherTeam;
			}
		} else {
			if (TeamCount[CurrentTeam].Count == 0 && TeamCount[otherTeam].Count > 0) {
				CurrentTeam = otherTeam;
			}
		}

		// With both teams empty nothing changes, neither flags nor camera.
		if (TeamCount[CurrentTeam].Count == 0) {
			return;
		}

		// Stamping the unit being left keeps it from being picked again at once.
		if (oldUnit != null) {
			LastCameraTime[oldUnit] = Time.unscaledTime;
		}

		UnitType[] unitTypes = UnitTypeUnits[CurrentTeam].Keys.ToArray();
		UnitTypeComparer cmp = new UnitTypeComparer();
		Array.Sort (unitTypes, cmp);

		GameObject unit = CurrentUnit[CurrentTeam];
		// Resumes from the type of this team's current unit if it has one; otherwise starts at the
		// first sorted type.
		UnitType ut = unitTypes.First();

		if (unit != null) {
			ut = GetUnitType(unit);
		}

		// Bounds the search so a team whose type sets are all empty returns instead of spinning;
		// with n types the loop exits on pass n+2.
		int remainingChecks = unitTypes.Length;
		bool firstCheck = true;

		// In unit-camera mode the first pass always advances, even if the current type has units,
		// so the type changes on each press.
		while (!UnitTypeUnits[CurrentTeam].ContainsKey(ut) || 
		       UnitTypeUnits[CurrentTeam][ut].Count == 0 ||
			   UseUnitCamera && firstCheck) {

			firstCheck = false;

			// Either sign steps to the next or previous type, as in DoSwitchGroupCamera.
			if (change != 0) {
				// Example with 4 types at index 0 and change -1: (0 - 1 + 4) % 4 = 3, wrapping to
				// the last type.
				int utIndex = Array.IndexOf(unitTypes, ut);
				ut = unitTypes[(utIndex + change + unitTypes.Length) % unitTypes.Length];
			}

			if (remainingChecks < 0) {
				return;
			} else {
				remainingChecks--;
			}
		}

		// Every registered unit has a LastCameraTime entry, because registration sets one.
		GameObject nextUnit = UnitTypeUnits[CurrentTeam][ut].OrderBy(u => LastCameraTime[u]).First();

		UseUnitCamera = true;
		UseUnitGroupCamera = false;
		UseFreeCamera = false;
		SwitchUnitCamera(nextUnit);
	}

	public void SwitchPrevUnitCamera() {
		DoSwitchUnitCamera (-1);
	}

	public void SwitchNextUnitCamera() {
		DoSwitchUnitCamera (1);
	}

	/// <summary>
	/// Same search as DoSwitchUnitCamera, but only types whose units belong to group qualify, and
	/// team choice uses GroupIdentCount. In unit mode it moves to the other team when that team has
	/// units in the group; otherwise only when the current team has none.
	/// </summary>
	private void DoSwitchGroupCamera(CameraGroupIdent group, int change) {
		GameObject oldUnit = CurrentUnit[CurrentTeam];
		GameTeam otherTeam = (CurrentTeam == GameTeam.TeamBlue) ? GameTeam.TeamRed : GameTeam.TeamBlue;

		if (UseUnitCamera) {
			if (GroupIdentCount[otherTeam].ContainsKey(group) && GroupIdentCount[otherTeam][group].Count > 0) {
				CurrentTeam = otherTeam;
			}
		} else {
			if (!GroupIdentCount[CurrentTeam].ContainsKey(group) || GroupIdentCount[CurrentTeam][group].Count == 0) {
				if (GroupIdentCount[otherTeam].ContainsKey(group) && GroupIdentCount[otherTeam][group].Count > 0) {
					CurrentTeam = otherTeam;
				}
			}
		}

		// If neither team has units in the group, nothing happens.
		if (!GroupIdentCount[CurrentTeam].ContainsKey(group) || GroupIdentCount[CurrentTeam][group].Count == 0) {
			return;
		}

		if (oldUnit != null) {
			LastCameraTime[oldUnit] = Time.unscaledTime;
		}

		UnitType[] unitTypes = UnitTypeUnits[CurrentTeam].Keys.ToArray();
		UnitTypeComparer cmp = new UnitTypeComparer();
		Array.Sort (unitTypes, cmp);

		UnitType ut = unitTypes.First();
		GameObject unit = CurrentUnit[CurrentTeam];
		if (unit != null) {
			ut = GetUnitType(unit);
		}

		int remainingChecks = unitTypes.Length;
		bool firstCheck = true;
		
		// The emptiness tests come first, so short-circuiting keeps First() from running on an
		// empty set; a type's group is judged by its first unit.
		while (!UnitTypeUnits[CurrentTeam].ContainsKey(ut) || 
		       UnitTypeUnits[CurrentTeam][ut].Count == 0 ||
		       UseUnitCamera && firstCheck ||
		       GetCameraGroupIdent(UnitTypeUnits[CurrentTeam][ut].First()) != group) {

			firstCheck = false;
			// Unlike the unit search, the step is always applied.
			int utIndex = Array.IndexOf(unitTypes, ut);
			ut = unitTypes[(utIndex + change + unitTypes.Length) % unitTypes.Length];

			if (remainingChecks < 0) {
				return;
			} else {
				remainingChecks--;
			}
		}

		GameObject nextUnit = UnitTypeUnits[CurrentTeam][ut].OrderBy(u => LastCameraTime[u]).First();
		
		UseUnitCamera = true;
		UseUnitGroupCamera = false;
		UseFreeCamera = false;
		SwitchUnitCamera(nextUnit);
	}

	public void SwitchPrevGroupCamera(CameraGroupIdent group) {
		DoSwitchGroupCamera (group, -1);
	}
	
	/// <summary>
	/// The index is cast straight to the enum; values outside 1 to 8 match no registered group, so
	/// the call does nothing.
	/// </summary>
	public void SwitchPrevGroupCamera(int groupIndex) {
		SwitchPrevGroupCamera((CameraGroupIdent)groupIndex);
	}

	public void SwitchNextGroupCamera(CameraGroupIdent group) {
		DoSwitchGroupCamera (group, 1);
	}

	public void SwitchNextGroupCamera(int groupIndex) {
		SwitchNextGroupCamera((CameraGroupIdent)groupIndex);
	}
		
	/// <summary>
	/// Called once per perspective for the same unit: the sets ignore repeats and only the first
	/// perspective becomes the default. team must be TeamBlue or TeamRed, the only keys Awake
	/// creates in TeamCount and GroupIdentCount.
	/// </summary>
	public void RegisterUnitCamera(GameObject unit, GameTeam team, PerspectiveIdent perspectiveIdent, ICameraAnchor camera) {
		if (!UnitCameras.ContainsKey(unit)) {
			UnitCameras[unit] = new Dictionary<CameraManager.PerspectiveIdent, ICameraAnchor>();
		}
		UnitCameras[unit][perspectiveIdent] = camera;
		if (!DefaultUnitCameras.ContainsKey(unit)) {
			DefaultUnitCameras[unit] = perspectiveIdent;
		}
		TeamCount[team].Add(unit);

		CameraGroupIdent groupIdent = GetCameraGroupIdent(unit);
		if (!GroupIdentCount[team].ContainsKey(groupIdent)) {
			GroupIdentCount[team][groupIdent] = new HashSet<GameObject>();
		}
		GroupIdentCount[team][groupIdent].Add(unit);

		UnitType unitType = GetUnitType(unit);
		if (!UnitTypeUnits.ContainsKey(team)) {
			UnitTypeUnits[team] = new Dictionary<UnitType, HashSet<GameObject>>();
		}
		if (!UnitTypeUnits[team].ContainsKey(unitType)) {
			UnitTypeUnits[team][unitType] = new HashSet<GameObject>();
		}
		UnitTypeUnits[team][unitType].Add(unit);

		// Uses scaled Time.time, while switches stamp unscaled time.
		LastCameraTime[unit] = Time.time;
	}
	
	/// <summary>
	/// Takes the unit out of all team indexes but drops only the given perspective anchor; its
	/// DefaultUnitCameras, LastCameraTime and CurrentUnit entries remain.
	/// </summary>
	public void RemoveUnitCamera(GameObject unit, GameTeam team, PerspectiveIdent perspectiveIdent) {
		if (TeamCount[team].Contains(unit)) {
			TeamCount[team].Remove(unit);
		}

		CameraGroupIdent groupIdent = GetCameraGroupIdent(unit);
		if (GroupIdentCount[team][groupIdent].Contains(unit)) {
			GroupIdentCount[team][groupIdent].Remove(unit);
		}

		UnitType unitType = GetUnitType(unit);
		if (UnitTypeUnits.ContainsKey(team) && UnitTypeUnits[team].ContainsKey(unitType) && UnitTypeUnits[team][unitType].Contains(unit)) {
			UnitTypeUnits[team][unitType].Remove(unit);
		}
		if (UnitCameras.ContainsKey(unit) && UnitCameras[unit].ContainsKey(perspectiveIdent)) {
			UnitCameras[unit].Remove(perspectiveIdent);
		}
	}

	// INPUT CODE //

	private float PositionForward, PositionVertical, PositionHorizontal;
	/// <summary>
	/// ZoomScroll is the MoveTowards-smoothed wheel axis; ZoomCurrentScroll eases further toward it
	/// and drives ZoomDelta.
	/// </summary>
	private float ZoomScroll, ZoomCurrentScroll;
	
	/// <summary>
	/// The position vector is ordered horizontal, vertical, forward.
	/// </summary>
	private void UpdateCamera() {
		CurrentCamera.UpdatePerspective(new Vector3(PositionHorizontalDelta, PositionVerticalDelta, PositionForwardDelta),
		                               new Vector2(RotationHorizontalDelta, RotationVerticalDelta),
		                               ZoomDelta);

		CameraObject.transform.position = CurrentCamera.Position;
		CameraObject.transform.rotation = CurrentCamera.Rotation;
	}
	
	/// <summary>
	/// Scaling by unscaled frame time times 60 gives axis times speed per frame at 60 fps and
	/// ignores Time.timeScale; at 30 fps a full axis with speed 1 gives 1 * (1/30) * 60 = 2.
	/// </summary>
	private float PositionForwardDelta {
		get {
			return PositionForward * PositionSpeed * Time.unscaledDeltaTime * 60.0f;
		}
	}
	
	private float PositionVerticalDelta {
		get {
			return PositionVertical * PositionSpeed * Time.unscaledDeltaTime * 60.0f;
		}
	}
	
	private float PositionHorizontalDelta {
		get {
			return PositionHorizontal * PositionSpeed * Time.unscaledDeltaTime * 60.0f;
		}
	}

	/// <summary>
	/// Piecewise map that meets at 0.5 from both sides: 1.0 gives 2 * 0.5 + 0.5 = 1.5, and 0.25
	/// gives 2/3 * 0.25 + 1/6 ≈ 0.333.
	/// </summary>
	private float RotationSensitivity {
		get {
			GameControlsManager gc = GameControlsManager.Instance;
			if (gc.MouseSensitivity > 0.5f) {
				return 2.0f * (gc.MouseSensitivity - 0.5f) + 0.5f;
			} else {
				// 0.0 -> 0.16666666, 0.5 -> 0.5
				return 2.0f / 3.0f * gc.MouseSensitivity + 1.0f/6.0f;
			}
		}
	}
	
	private float RotationHorizontalDelta {
		get {
			// Frame time is capped at 0.05 s, so a long frame cannot make a large jump; at 20 fps
			// or slower the time factor is 0.05 * 60 = 3.
			return RotationSpeed * Input.GetAxis("Mouse X") * Mathf.Min(Time.unscaledDeltaTime, 0.05f) * 60.0f * RotationSensitivity;
		}
	}
	
	private float RotationVerticalDelta {
		get {
			return RotationSpeed * Input.GetAxis("Mouse Y") * Mathf.Min(Time.unscaledDeltaTime, 0.05f) * 60.0f * RotationSensitivity;
		}
	}
	
	private float ZoomDelta {
		get {
			return ZoomCurrentScroll * ZoomSpeed * Time.unscaledDeltaTime * 60.0f;
		}
	}
	
	private void UpdateRotationInput() {
	}
	
	private void UpdatePositionInput() {
		float deltaHorizontal = Input.GetAxisRaw("Horizontal");
		float deltaVertical = Input.GetAxisRaw("Up");
		float deltaForward = Input.GetAxisRaw("Forward");
		
		// With step dt / PositionSmoothAmount an axis goes from 0 to 1 in PositionSmoothAmount
		// seconds, 0.5 s by default.
		PositionHorizontal = Mathf.MoveTowards(PositionHorizontal, deltaHorizontal, Time.unscaledDeltaTime / PositionSmoothAmount);
		PositionVertical = Mathf.MoveTowards(PositionVertical, deltaVertical, Time.unscaledDeltaTime / PositionSmoothAmount);
		PositionForward = Mathf.MoveTowards(PositionForward, deltaForward, Time.unscaledDeltaTime / PositionSmoothAmount);
	}
	
	private void UpdateZoomInput() {
		float deltaZoomScroll = Input.GetAxisRaw("Mouse ScrollWheel");
		ZoomScroll = Mathf.MoveTowards(ZoomScroll, deltaZoomScroll, Time.unscaledDeltaTime / ZoomSmoothAmount);
		// At 60 fps prop is 1/60 * 1.5 = 0.025, so each frame moves 2.5% of the way toward
		// ZoomScroll; frames of 2/3 s or longer jump straight to it.
		float prop = Mathf.Min(1f, Time.unscaledDeltaTime * 1.5f);
		ZoomCurrentScroll = ZoomScroll * prop + ZoomCurrentScroll * (1f - prop);
	}
	
	private void UpdateInput() {
		// Any movement axis past the 0.05 dead zone leaves unit view for the free camera; mouse
		// and wheel do not.
		if (Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.05f ||
		    Mathf.Abs(Input.GetAxisRaw("Up")) > 0.05f ||
		    Mathf.Abs(Input.GetAxisRaw("Forward")) > 0.05f) {
			if (!UseFreeCamera) {
				SwitchFreeCamera();
			}
		}

		UpdateRotationInput();
		UpdatePositionInput();
		UpdateZoomInput();
	}
	
	// Standard Unity3D functions
	
	private void Update() {
		// While loading, both input smoothing and camera updates are skipped.
		if(LoadingManager.Instance.IsLoading)
		{
			return;
		}

		UpdateInput();
		UpdateCamera();
	}

	private ICameraPerspective CreateFreeCamera() {
		ConstPerspective c = new ConstPerspective(CameraObject);
		// Zoom is disabled on the orbiter so only the outer walker layer handles it.
		OrbiterPerspective o = new OrbiterPerspective(c) { EnableZoom = false };
		WalkerPerspective w = new WalkerPerspective(o) { EnableZoom = true };
		return w;
	}

	/// <summary>
	/// Starts the orbit at the anchor's zoom as radius, with pitch and yaw taken from the x and y
	/// Euler angles of its start rotation.
	/// </summary>
	private ICameraPerspective CreateUnitCamera(ICameraAnchor anchor) {
		var camera = new OrbiterPerspective(anchor.CameraPerspective);
		camera.OrbitRadius = anchor.StartZoom;
		camera.VerticalRotation = anchor.StartRotation.eulerAngles.x;
		camera.HorizontalRotation = anchor.StartRotation.eulerAngles.y;
		return camera;
	}
	
	private void Start() {
		UseFreeCamera = true;
		UseUnitCamera = false;
		UseUnitGroupCamera = false;
		CurrentCamera = CreateFreeCamera();
		CurrentCamera.EnterPerspective();
	}

	/// <summary>
	/// Only TeamBlue and TeamRed entries are created, so lookups for any other team throw.
	/// </summary>
	private void Awake() {
		UnitCameras = new Dictionary<GameObject, Dictionary<PerspectiveIdent,ICameraAnchor>>();
		DefaultUnitCameras = new Dictionary<GameObject, PerspectiveIdent>();
		TeamCount = new Dictionary<GameTeam, HashSet<GameObject>>();
		TeamCount[GameTeam.TeamBlue] = new HashSet<GameObject>();
		TeamCount[GameTeam.TeamRed] = new HashSet<GameObject>();
		GroupIdentCount = new Dictionary<GameTeam, Dictionary<CameraGroupIdent, HashSet<GameObject>>>();
		GroupIdentCount[GameTeam.TeamBlue] = new Dictionary<CameraGroupIdent, HashSet<GameObject>>();
		GroupIdentCount[GameTeam.TeamRed] = new Dictionary<CameraGroupIdent, HashSet<GameObject>>();
		UnitTypeUnits = new Dictionary<GameTeam, Dictionary<UnitType, HashSet<GameObject>>>();
		UnitTypeUnits[GameTeam.TeamBlue] = new Dictionary<UnitType, HashSet<GameObject>>();
		UnitTypeUnits[GameTeam.TeamRed] = new Dictionary<UnitType, HashSet<GameObject>>();
		CurrentUnit = new Dictionary<GameTeam, GameObject>();
		CurrentUnit[GameTeam.TeamBlue] = null;
		CurrentUnit[GameTeam.TeamRed] = null;
		LastCameraTime = new Dictionary<GameObject, float>();
	}
}
