/*
 * Lists archive fragments between two UTC instants.
 */
using Gardalor.IpDevices.Storage.Archive;
using System;
public interface IArchiveProvider
{
	System.Collections.Generic.List<ArchiveFragment> GetArchiveFragments(DateTime startTimeUtc, DateTime endTimeUtc);
}
