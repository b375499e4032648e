/// <summary>
/// Outcome TakeOverController passes to ITakeOverListener.OnTakeOver; Completed is its only value.
/// </summary>
public enum TakeOverStatus
{
    Completed
}
