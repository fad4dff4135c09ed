/// <summary>
/// A counter with a current count, permission checks and reservation attempts.
/// </summary>
internal interface ICounter
{
    int GetCount();
    bool IsAllowed(int count);
    bool TryReserve(int count);
}
