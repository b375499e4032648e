/// <summary>
/// A state of an IntelligenceStateMachine; the machine calls these as it registers, enters, ticks,
/// switches and leaves the state.
/// </summary>
public interface IIntelligenceState
{
	void OnRegister(IIntelligenceStateMachine machine);

	void OnEnter(IIntelligenceStateMachine machine);

	void OnExit(IIntelligenceStateMachine machine);

	void OnUpdateState(IIntelligenceStateMachine machine);

	void OnFixedUpdateState(IIntelligenceStateMachine machine);

	void OnTransition(IIntelligenceStateMachine machine, IIntelligenceState sourceState, IIntelligenceState destState);
}
