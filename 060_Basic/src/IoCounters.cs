/// <summary>
/// Six unsigned 64-bit counters of read, write and other operations and of transferred amounts.
/// </summary>
public struct IoCounters
{
    public ulong ReadOperationCount;
    public ulong WriteOperationCount;
    public ulong OtherOperationCount;
    public ulong ReadTransferCount;
    public ulong WriteTransferCount;
    public ulong OtherTransferCount;
}
