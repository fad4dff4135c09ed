/*
 * Declares a background service run through Execute and a watchdog service that opens channels by
 * address and starts or stops monitoring as tasks.
 */
using System;
using System.Threading.Tasks;
using Gardalor;

public interface IBackgroundService : IService, IDisposable
{
	void Execute();
}

public interface IWatchdogService : IService, IDisposable
{
	IWatchdogChannel OpenChannel(string address);
	Task StartMonitoring();
	Task StopMonitoring();
	string GetStatus();
}
