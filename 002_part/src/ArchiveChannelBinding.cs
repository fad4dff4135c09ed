/*
 * Pairs an archive events reader with the channel Guid it serves.
 */
using Gardalor.Archiving;
using System;

public class ArchiveChannelBinding
{
    public IArchiveEventsReader ArchiveEventsReader { get; set; }
    public Guid Channel { get; set; }
}
