/// <summary>
/// A callback that takes a bool telling whether repairing is now in progress.
/// </summary>
public interface IRepairListener
{
    void OnRepair(bool isRepairing);
}
