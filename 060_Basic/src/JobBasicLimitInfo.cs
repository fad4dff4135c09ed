/*
 * Basic job limits: per-process and per-job user time, limit flags, working-set bounds, process
 * count, affinity, priority and scheduling class. The default sequential layout keeps this field
 * order for marshalling.
 */
using System;

public struct JobBasicLimitInfo
{
    public long PerProcessUserTimeLimit;
    public long PerJobUserTimeLimit;
    public Basic.Utils.ChildProcessTracker.JOB_OBJECT_LIMIT LimitFlags;
    public UIntPtr MinimumWorkingSetSize;
    public UIntPtr MaximumWorkingSetSize;
    public uint ActiveProcessLimit;
    public long Affinity;
    public uint PriorityClass;
    public uint SchedulingClass;
}
