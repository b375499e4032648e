using UnityEngine;

/// <summary>
/// Weapon heat; each shot adds heat, and at MaxTemperature firing stops until the CoolOffTimeout
/// passes and heat resets to zero.
/// </summary>
public class UnitFireBurstController : MonoBehaviour, IFireBurstController, IFireListener, IBurstInfo
{
	public float Temperature;
	public float MaxTemperature = 300.0f;
	public float FireTemperatureJump = 30.0f;
	public float CoolOffSpeed = 60.0f;
	public float CoolOffTimeout = 4.0f;
	private float CoolOffTimeoutUntil = -1;
	
	/// <summary>
	/// In super speed the updates run in FixedUpdate to match physics step timing.
	/// </summary>
	private bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
	private float DeltaTime { get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }

	/// <summary>
	/// The pause after a burst: heat resets once the cool-off timeout has passed.
	/// </summary>
	public float BurstInterval { get { return CoolOffTimeout; } }

	/// <summary>
	/// Shots until the heat passes MaxTemperature, leaving out the cooling between shots.
	/// </summary>
	public int BurstLength { get { return Mathf.FloorToInt(MaxTemperature / FireTemperatureJump) + 1; } }

	public bool CanFire()
	{
		return Temperature < MaxTemperature;
	}

	private void DoUpdate()
	{
		// With CoolOffSpeed 60, a cool weapon drops 30 degrees over half a second.
		if(Temperature < MaxTemperature)
			Temperature = Mathf.Max(0, Temperature - CoolOffSpeed * DeltaTime);
		else if(Time.time > CoolOffTimeoutUntil)
			Temperature = 0;
			
	}
	
	private void Update()
	{
		if(!UseFixedUpdate)
			DoUpdate();
	}
	
	private void FixedUpdate()
	{
		if(UseFixedUpdate)
			DoUpdate();
	}
	
	void IFireListener.OnFire(GameObject bullet)
	{
		Temperature += FireTemperatureJump;
		
		if(Temperature >= MaxTemperature)
		{
			CoolOffTimeoutUntil = Time.time + CoolOffTimeout;
		}
	}

	void IFireListener.OnCeaseFire()
	{
	}
}
