/*
 * Base for processors that work on real-time channels. Process stores the incoming context and
 * then passes the processor itself to ProcessWithChannels. Channel lookups then go through the
 * video server behaviour with the current User's auth info, while Logger still comes from the
 * stored context.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using ConfigStorage.RequestProcessors;

public abstract class RealTimeChannelCommandProcessorBase : ServerSideCommandProcessorBase, IService, CommandContext, ICommandContext
{
	/// <summary>
	/// Must be set before Process runs, because every channel lookup reads this user's auth info.
	/// </summary>
	public User User;
	private readonly IVideoServerBehaviour _videoServerBehaviour;
	private ICommandContext _context;

	protected abstract object ProcessWithChannels(ICommandContext context);

	IMcLogger CommandContext.Logger => ((CommandContext)_context).Logger;

	protected RealTimeChannelCommandProcessorBase(ICommonConfigReader commonConfigReader,
		IVideoServerBehaviour videoserverBehaviour)
		: base(commonConfigReader)
	{
		_videoServerBehaviour = videoserverBehaviour;
	}

	protected sealed override object Process(ICommandContext context)
	{
		// Stored first so that the explicit Logger implementation can forward to it while
		// ProcessWithChannels runs.
		_context = context;
		return ProcessWithChannels(this);
	}

	private RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId)
	{
		var authInfo = User.GetAuthInfo();
		return _videoServerBehaviour.GetRtChannel(channelId, authInfo);
	}

	void ICommandContext.ExecuteChannelCommand(ChannelCommand channelCommand)
	{
		var channelId = channelCommand.ChannelId;
		var realTimeCameraChannel = GetRealTimeCameraChannel(channelId);
		if (realTimeCameraChannel == null)
		{
			throw new ExecuteException($"Не найден канал с идентификатором: {channelId}");
		}
		realTimeCameraChannel.ExecCommand(channelCommand, false);
	}

	RealTimeCameraChannel ICommandContext.GetRealTimeCameraChannel(Guid channelId)
	{
		return GetRealTimeCameraChannel(channelId);
	}
}
