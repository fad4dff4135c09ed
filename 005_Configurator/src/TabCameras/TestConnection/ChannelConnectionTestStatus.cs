namespace Configurator.TabCameras.TestConnection
{
	internal enum ChannelConnectionTestStatus
	{
		/// <summary>
		/// NotYetRun is separate from Failed, so an untested channel is not shown as failed.
		/// </summary>
		Success,
		NotYetRun,
		Failed,
		/// <summary>The channel is switched off: it needs no test.</summary>
		Disabled
	}
}
