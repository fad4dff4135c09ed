/*
 * Sets the system time through the factory's time service. It reports itself not ready until Time
 * holds a value other than the default.
 */
using System;
using Gardalor.Config;

public class SetTimeProcessor : ServerSideCommandProcessorBase
{
	public DateTime Time;

	public override bool IsReady()
	{
		return Time != default(DateTime);
	}

	protected override object Process(ICommandContext context)
	{
		CameraServiceFactory.GetInstance().GetTimeService().SetTime(Time);
		return null;
	}

	public SetTimeProcessor(Gardalor.Config.ICommonConfigReader commonConfigReader) : base(commonConfigReader)
	{
	}
}
