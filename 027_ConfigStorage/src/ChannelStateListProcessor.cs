/*
 * Builds a state snapshot of enabled configured channels. For each channel the context resolves,
 * it gathers the recording flag, the per-stream states and the analog camera flag into a
 * ChannelState, and returns the list.
 */
using System.Collections.Generic;
using System.Linq;
using ConfigStorage.RequestProcessors.ServerSideCommandsProcessors;

public class ChannelStateListProcessor : RealTimeChannelCommandProcessorBase
{
	public ChannelStateListProcessor(Gardalor.Config.ICommonConfigReader commonConfigReader, IVideoServerBehaviour videoserverBehaviour) : base(commonConfigReader, videoserverBehaviour)
	{
	}

	protected override object ProcessWithChannels(ICommandContext context)
	{
		var resultChannelsStates = new List<ChannelState>();

		// Disabled channels are dropped here, and channels the context returns null for are
		// skipped below. The result can therefore have fewer entries than the configuration.
		var secChannels = CommonConfigReader.GetCommonConfig().ChannelsConfig.SecChannels.Where(x => !x.IsDisabled);
		foreach (var secChannel in secChannels)
		{
			var realTimeCameraChannel = context.GetRealTimeCameraChannel(secChannel.Id);
			if (realTimeCameraChannel != null)
			{
				// Stream states are read from a copy and turned into Stream entries holding text,
				// so the reply carries names rather than live state.
				var streamsStates = realTimeCameraChannel.State.GetStreamStateCopy()
					.Select(pair => new Stream(pair.Key, pair.Value))
					.ToArray();
				var channelState = new ChannelState(secChannel.Id, realTimeCameraChannel.State.ArchiveRec,
					streamsStates, realTimeCameraChannel.State.IsAnalogCameraConnected);
				resultChannelsStates.Add(channelState);
			}
		}
		return resultChannelsStates;
	}
}
