/*
 * Base class for states run by an intelligence state machine. Each public interface callback drops
 * its machine argument and calls a parameterless protected virtual hook for subclasses to
 * override. OnRegister stores the machine before its hook runs, so later hooks can read Machine.
 * Active becomes true before the OnEnter hook and is cleared only after the OnExit hook, so it
 * reads true inside both hooks.
 */
using UnityEngine;

public abstract class IntelligenceStateBase : IIntelligenceState
{
	public bool Active = false;

	protected IntelligenceStateBase()
	{
	}

	public IIntelligenceStateMachine Machine { get; private set; }

	public GameObject GameObject { get; set; }

	public void OnRegister(IIntelligenceStateMachine machine)
	{
		Machine = machine;
		OnRegister();
	}

	protected virtual void OnRegister()
	{
	}

	public void OnEnter(IIntelligenceStateMachine machine)
	{
		Active = true;
		OnEnter();
	}

	protected virtual void OnEnter()
	{
	}

	public void OnExit(IIntelligenceStateMachine machine)
	{
		OnExit();
		Active = false;
	}

	protected virtual void OnExit()
	{
	}

	public void OnUpdateState(IIntelligenceStateMachine machine)
	{
		OnUpdateState();
	}

	public void OnFixedUpdateState(IIntelligenceStateMachine machine)
	{
		OnFixedUpdateState();
	}

	protected virtual void OnUpdateState()
	{
	}

	protected virtual void OnFixedUpdateState()
	{
	}

	public void OnTransition(IIntelligenceStateMachine machine, IIntelligenceState sourceState, IIntelligenceState destState)
	{
		OnTransition(sourceState, destState);
	}

	protected virtual void OnTransition(IIntelligenceState sourceState, IIntelligenceState destState)
	{
	}
}
