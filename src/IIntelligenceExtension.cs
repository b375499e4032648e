/// <summary>
/// A component that can take over from a legacy brain; while TakeOver is true the brain skips its
/// update.
/// </summary>
public interface IIntelligenceExtension
{
	bool TakeOver { get; }
}
