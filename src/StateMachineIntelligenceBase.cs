/*
 * Builds an IntelligenceStateMachine in Start, passes it to the overridable StartMachine for
 * setup, and ticks it from Update and FixedUpdate. Once the death controller reports death, a tick
 * disables this component instead, and the death callback shuts the machine down.
 */
using UnityEngine;

public class StateMachineIntelligenceBase : MonoBehaviour, IDeathListener
{
	private IntelligenceStateMachine Machine;

	[ComponentReference]	private IDeathController DeathController;

	void IDeathListener.OnDeath()
	{
		Machine.ShutDown();
	}

	private void Start()
	{
		Machine = new IntelligenceStateMachine();
		StartMachine(Machine);
	}

	protected virtual void StartMachine(IIntelligenceStateMachine machine)
	{

	}

	protected virtual void Update()
	{
		if (DeathController.IsDead)
		{
			this.enabled = false;
			return;
		}
		Machine.Update();
	}

	protected virtual void FixedUpdate()
	{
		if (DeathController.IsDead)
		{
			this.enabled = false;
			return;
		}
		Machine.FixedUpdate();
	}

	protected virtual void Awake()
	{
		ComponentReference.Init(this);
	}
}
