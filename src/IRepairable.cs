/// <summary>
/// Reports the repair state and exposes Repairing and Repair to drive it.
/// </summary>
public interface IRepairable
{
    bool CanRepair { get; }

    bool IsRepairing { get; }

    bool IsRepaired { get; }

    void Repairing();

    void Repair();
}
