/*
 * Per-process and per-job CPU time, working-set, process-count, affinity and scheduling limits,
 * with ChildProcessTracker flags.
 */
using System;
public struct JobLimitInfo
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
