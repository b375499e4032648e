/*
 * Controls Time.timeScale, the fixed physics step and the target frame rate for pause, slow motion
 * and a super-speed mode, on one instance found by name or created on demand. Awake saves the
 * starting fixed step and frame rate, and every return to normal speed writes them back. While
 * super speed is on, StartPath counts pending path requests and drops to normal speed until every
 * wrapped callback has run, then switches back to super speed.
 */
using UnityEngine;
using Pathfinding;

public class GameSpeedManager : MonoBehaviour
{
	private static GameObject _Instance;

	public bool _IsPaused = false;
	public float SlowMotionFactor = 20.0f;

	private float OriginalFixedDeltaTime;
	private int OriginalTargetFrameRate;

	/// <summary>
	/// Number of path requests started under super speed whose callbacks have not run yet.
	/// </summary>
	public int PathCallbackCount = 0;
	
	public bool SuperSpeed = false;
	public bool SlowMotion = false;
	
	private static GameObject CreateGameSpeedManager()
	{
		GameObject manager = new GameObject();
		manager.name = "GameSpeedManager";
		manager.AddComponent<GameSpeedManager>();
		return manager;
	}
	
	public static GameObject InstanceObject
	{
		get
		{
			if (_Instance == null) {
				_Instance = GameObject.Find ("GameSpeedManager");
				if (_Instance == null) {
					_Instance = CreateGameSpeedManager ();
				}
			}
			return _Instance;
		}
	}

	public bool IsPaused
	{
		get { return _IsPaused; }
		private set { _IsPaused = value; }
	}

	private void SetPausedSpeed()
	{
		Time.timeScale = 0f;
	}

	public void SetPause(bool value)
	{
		IsPaused = value;
		// Unpausing checks super speed first, then slow motion, and otherwise uses normal speed,
		// so with both flags on super speed wins.
		if (IsPaused) {
			SetPausedSpeed();		
		} else {
			if (SuperSpeed) {
				SetSuperSpeed();
			}else {
				if (SlowMotion) {
					SetSlowMotion();
				} else {
					SetOriginalSpeed();
				}
			}
		}
	}

	public void TogglePause()
	{
		SetPause (! IsPaused);
	}

	public static GameSpeedManager Instance {
		get{ return GameSpeedManager.InstanceObject.GetComponent<GameSpeedManager>(); }
	}

	public OnPathDelegate WrapPathCallback(OnPathDelegate callback)
	{
		return delegate (Path p)
		{
			// Example: two requests raise the count to 2. The first callback brings it to 1 and
			// speed stays normal; the second brings it to 0 and super speed resumes, unless slow
			// motion or pause is active.
			PathCallbackCount--;
			if(PathCallbackCount == 0 && SuperSpeed && !SlowMotion && !IsPaused)
			    SetSuperSpeed();
			callback(p);
		};
	}

	public void StartPath(Seeker seeker, Path path, OnPathDelegate callback)
	{
		if (SuperSpeed) {
			++PathCallbackCount;
			seeker.StartPath (path, WrapPathCallback(callback));
			// The count is at least 1 here, so unless the game is paused every super-speed request
			// drops to normal speed until its callbacks finish.
			if (PathCallbackCount > 0 && !IsPaused) {
				SetOriginalSpeed();
			}
		} else {
			seeker.StartPath (path, callback);
		}
	}

	private void SetSuperSpeed()
	{
		// The fixed step is left unchanged here, so a time scale of 10 runs ten times as many
		// physics steps per real second.
		Application.targetFrameRate = 5;
        Time.timeScale = 10.0f;
		IsPaused = false;
	}

	private void SetOriginalSpeed()
	{
		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = OriginalFixedDeltaTime;
		Application.targetFrameRate = OriginalTargetFrameRate;
		IsPaused = false;
	}

	private void SetSlowMotion()
	{
		// Example: with a factor of 20, the time scale is 0.05 and the fixed step is the saved
		// step divided by 20, so physics keeps the same number of steps per real second.
		Time.timeScale = 1.0f/SlowMotionFactor;
		Time.fixedDeltaTime = OriginalFixedDeltaTime/SlowMotionFactor;
		Application.targetFrameRate = OriginalTargetFrameRate;
		IsPaused = false;
	}

	private void BackupSpeed()
	{
		OriginalFixedDeltaTime = Time.fixedDeltaTime;
		// Super Speed
		OriginalTargetFrameRate = Application.targetFrameRate;
	}
	private void RestoreSpeed()
	{
		SetOriginalSpeed();
	}

	void Awake()
	{
		SuperSpeed = GameManager.Instance.SandboxSuperSpeed;
		// Must run before any speed change so that the saved step and frame rate are the originals
		// and not the super-speed frame rate of 5.
		BackupSpeed();

		if (SuperSpeed) {
			SetSuperSpeed ();
		}
		if (IsPaused) {	
			SetPausedSpeed();
		}

		// While a load is in progress, the game starts paused.
		if (LoadingManager.Instance.IsLoading) {
			SetPause(true);
		}
	}

	public void SetSlowMotion(bool slowMotion)
	{
		if (!slowMotion) {
			SlowMotion = false;
			SetOriginalSpeed();
		} else {
			SlowMotion = true;
			SetSlowMotion();
		}
	}

	public void ToggleSlowMotion()
	{
		SetSlowMotion (!SlowMotion);
	}

	public void ToggleSuperSpeed()
	{
		if (SuperSpeed) {
			SuperSpeed = false;
			SetOriginalSpeed();
		} else {
			SuperSpeed = true;
			SetSuperSpeed();
		}
	}

	void OnDestroy()
	{
		// Resets the time scale, step and frame rate so that a destroyed manager does not leave
		// the game frozen or sped up.
		RestoreSpeed ();
	}

}
