/*
 * Tracks a unit's fuel. While UsingFuel is on, fuel drops by BurnRate per second, on frames
 * normally and on fixed steps under super speed. On the step the tank runs dry, listeners are told
 * and the unit is immobilized. Refuelling takes two calls: Refueling marks the start and tells
 * listeners true, then Refuel fills the tank and tells them false. Each call acts only when
 * CanRefuel holds and the other phase has come first. UseFuel is ignored once the unit is dead.
 */
using UnityEngine;

public class UnitFuelController : MonoBehaviour, IFuelController
{
	public float FuelLeft;
	
	[ComponentReference]
	private IImmobilizable Immobilizable;
	
	public float TankCapacity = 1000;
	/// <summary>
	/// At the defaults, a full tank of 1000 lasts about 83 seconds of use.
	/// </summary>
	public float BurnRate = 12.0f;
	
	public bool FillUpOnStart = true;
	
	[ComponentReferenceList]
	private IFuelListener[] FuelListeners;
	
	[ComponentReference]
	private IDeathController DeathController;
	
	public bool _IsRefueling;
	public bool _UsingFuel;
	public bool _CanRefuel = true;
	
	private bool UseFixedUpdate { get {	return GameSpeedManager.Instance.SuperSpeed; } }
	private float DeltaTime { get {	return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }
	
	/// <summary>
	/// Below 0.001 the tank counts as empty.
	/// </summary>
	public bool HasFuel { get { return FuelLeft >= 0.001f; } }
	public float FuelLevel { get {	return FuelLeft / TankCapacity; } }
	public bool IsRefueling
	{ 
		get { return _IsRefueling; }
		private set { _IsRefueling = value; }
	}
	
	public bool UsingFuel
	{
		get { return _UsingFuel;}
		private set { _UsingFuel = value; }
	}
	
	private void DoUpdate()
	{
		if(!UsingFuel)
			return;
			
		bool HasFuelBefore = HasFuel;
		
		FuelLeft = Mathf.Max(0, FuelLeft - BurnRate * DeltaTime);
		
		// Only the change from having fuel to empty fires, so listeners and Immobilize run once
		// per emptying rather than on every step.
		if(HasFuelBefore != HasFuel && !HasFuel)
		{
			foreach(var listener in FuelListeners)
				listener.OnEmptyTank();
			
			Immobilizable.Immobilize();
		}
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
		
	public bool CanRefuel
	{
		get{
			// A tank within 0.001 of capacity counts as full, so both refuel calls do nothing on
			// it.
			return _CanRefuel && FuelLeft < TankCapacity - 0.001f;
		}
	}

	public void Refueling()
	{
		if(!CanRefuel || IsRefueling)
			return;
		
		IsRefueling = true;
		
		foreach(var listener in FuelListeners)
			listener.OnRefuel(IsRefueling);
	}

	public void Refuel()
	{
		if(!CanRefuel || !IsRefueling)
			return;
			
		IsRefueling = false;
			
		FuelLeft = TankCapacity;
		
		foreach(var listener in FuelListeners)
			listener.OnRefuel(IsRefueling);
	}

	private void Start()
	{
		// Filling at Start sets FuelLeft to capacity regardless of any serialized value.
		if(FillUpOnStart)
			FuelLeft = TankCapacity;
	}

	private void Awake()
	{
		ComponentReference.Init(this);
	}

	public void UseFuel(bool use)
	{
		if(DeathController.IsDead)
			return;
		
		UsingFuel = use;
	}
}
