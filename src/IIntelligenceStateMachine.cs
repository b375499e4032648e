using System;

/// <summary>
/// What brains and states use to build a machine: layers that run side by side, states in them
/// (or under a parent state), and transitions guarded by conditions.
/// </summary>
public interface IIntelligenceStateMachine
{
	IntelligenceStateLayer RegisterLayer(string name);

	IntelligenceStateLayer RegisterLayer(IIntelligenceState parent, string name);

	void RegisterState(IntelligenceStateLayer layer, IIntelligenceState state, bool isDefault = false, int resource = 0);

	void RegisterState(IIntelligenceState parent, IIntelligenceState state, bool isDefault = false, int resource = 0);

	void RegisterTransition(IIntelligenceState sourceState, IIntelligenceState destState, Func<bool> condition);
}
