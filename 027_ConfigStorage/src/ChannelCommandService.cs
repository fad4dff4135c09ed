/*
 * Finds camera channels through the server-wide ChannelSupport lookup and runs channel commands on
 * them. It is a command context that needs nothing but a logger.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using ConfigStorage.RequestProcessors;

internal class ChannelCommandService : CommandContext, ICommandContext, IService
{
	private readonly IMcLogger _logger;

	public IMcLogger Logger => _logger;

	public ChannelCommandService(IMcLogger logger)
	{
		_logger = logger;
	}

	public void ExecuteChannelCommand(ChannelCommand channelCommand)
	{
		var channelId = channelCommand.ChannelId;
		var realTimeCameraChannel = GetRealTimeCameraChannel(channelId);
		// A channel id that cannot be resolved throws ExecuteException naming the id, so the
		// caller never gets a silent no-op.
		if (realTimeCameraChannel == null)
		{
			throw new ExecuteException($"Не найден канал с идентификатором: {channelId}");
		}
		realTimeCameraChannel.ExecCommand(channelCommand, false);
	}

	public RealTimeCameraChannel GetRealTimeCameraChannel(System.Guid channelId)
	{
		return ChannelSupport.GetServerRealTimeCameraChannel(channelId);
	}
}
