/// <summary>
/// Read-only record of a named resource and its index, tied to the state machine that created it.
/// </summary>
public class IntelligenceStateResource
{
	internal IntelligenceStateResource(IIntelligenceStateMachine machine, int resourceIndex, string name)
	{
		Machine = machine;
		ResourceIndex = resourceIndex;
		Name = name;
	}

	public IIntelligenceStateMachine Machine { get; private set; }

	public int ResourceIndex { get; private set; }

	public string Name { get; private set; }
}
