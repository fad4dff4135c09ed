/*
 * Extends the basic job limits with I/O counters and with process, job and peak memory sizes.
 */
using System;

public struct JobExtendedLimitInfo
{
    public JobBasicLimitInfo BasicLimitInformation;
    public IoCounters IoInfo;
    public UIntPtr ProcessMemoryLimit;
    public UIntPtr JobMemoryLimit;
    public UIntPtr PeakProcessMemoryUsed;
    public UIntPtr PeakJobMemoryUsed;
}
