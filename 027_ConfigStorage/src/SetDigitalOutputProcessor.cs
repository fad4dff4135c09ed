/*
 * Sets one digital output on a channel. It resolves ChannelId through the context, sends a
 * SetDigitalOutputCommand built from OutputIndex and OutputValue, and returns null.
 */
using System;
using Gardalor;
using Gardalor.IpDevices.Commands;
using Gardalor.RealTimeFrameProviding;

public class SetDigitalOutputProcessor : RealTimeChannelCommandProcessorBase
{
	public Guid ChannelId = Guid.Empty;
	public int OutputIndex;
	public int OutputValue;

	public SetDigitalOutputProcessor(Gardalor.Config.ICommonConfigReader commonConfigReader, IVideoServerBehaviour videoserverBehaviour) : base(commonConfigReader, videoserverBehaviour)
	{
	}

	protected override object ProcessWithChannels(ICommandContext context)
	{
		var realTimeCameraChannel = context.GetRealTimeCameraChannel(ChannelId);
		var setDigitalOutputCommand = new SetDigitalOutputCommand(OutputIndex, OutputValue);
		// The second ExecCommand argument is true here, unlike the false passed by the channel
		// command paths elsewhere in this document.
		realTimeCameraChannel.ExecCommand(setDigitalOutputCommand, true);
		return null;
	}
}
