/*
 * Keeps a ChannelState per media drive, readable by drive or by description, and channel records
 * per description.
 */
using System.Collections.Generic;

internal interface IChannelStateStore
{
    void SetChannelState( MediaDrive obj, ChannelState container );

    bool TryGetChannelState( MediaDescription description, out ChannelState container );

    bool TryGetChannelState( MediaDrive medianingKey, out ChannelState container );

    List<ChannelRecord> GetChannelRecords( MediaDescription description );

    ChannelSnapshot CreateSnapshot();

    /// <summary>
    /// Takes a ChannelSnapshot, such as one returned by CreateSnapshot.
    /// </summary>
    void RestoreSnapshot( ChannelSnapshot container );
}
