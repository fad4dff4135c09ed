/// <summary>
/// Receives archive events one at a time through Consume.
/// </summary>
internal interface IArchiveEventConsumer
    {
        void Consume(ArchiveEvent p0);
    }
