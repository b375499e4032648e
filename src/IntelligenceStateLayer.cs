/// <summary>
/// Read-only record of one layer in a state machine: its index, an optional name, and a state index
/// that defaults to -1.
/// </summary>
public class IntelligenceStateLayer
{
	internal IntelligenceStateLayer(IIntelligenceStateMachine machine, int layerIndex, string name = null, int stateIndex = -1)
	{
		Machine = machine;
		LayerIndex = layerIndex;
		Name = name;
		StateIndex = stateIndex;
	}

	public IIntelligenceStateMachine Machine { get; private set; }

	public int LayerIndex { get; private set; }

	public string Name { get; private set; }

	public int StateIndex { get; private set; }
}
