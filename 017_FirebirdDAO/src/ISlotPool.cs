/// <summary>
/// Indexed slot pool with a count, plus reserve and release calls that each return a bool.
/// </summary>
internal interface ISlotPool
{
    int GetCount();

    bool TryReserveSlot( int index );

    bool ReleaseSlot( int index );
}
