/*
 * Returns the archive fragments that fall within a UTC start and end time.
 */
using System;
using System.Collections.Generic;
using Gardalor.IpDevices.Storage.Archive;

public interface IArchiveFragmentSource
{
    List<ArchiveFragment> GetArchiveFragments(DateTime startTimeUtc, DateTime endTimeUtc);
}
