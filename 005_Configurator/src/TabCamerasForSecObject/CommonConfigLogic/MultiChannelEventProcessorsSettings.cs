using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Configurator.TabAutomation.ExternalSystems;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	/// <summary>
	/// The event processors of several channels: they read as empty ("mixed"), and what is set is set on each channel as
	/// its own settings do (a channel that already has the processor or its settings keeps them).
	/// </summary>
	internal class MultiChannelEventProcessorsSettings : IChannelEventProcessorsSettings
	{
		private readonly List<ChannelEventProcessorsSettings> _channels;

		public MultiChannelEventProcessorsSettings(List<SecChannel> secChannels)
		{
			_channels = secChannels.Select(channel => new ChannelEventProcessorsSettings(channel)).ToList();
		}

		public bool IsEventProcessorAttached(System.Guid eventProcId) => false;

		public void AddAttachedEventProcessor(System.Guid eventProcId)
		{
			foreach (var channel in _channels.Where(channel => !channel.IsEventProcessorAttached(eventProcId)))
				channel.AddAttachedEventProcessor(eventProcId);
		}

		public bool HasEventProcessorSettings(System.Guid eventProcId) => false;

		public void AddEmptyEventProcessorSettings(System.Guid eventProcId)
		{
			foreach (var channel in _channels.Where(channel => !channel.HasEventProcessorSettings(eventProcId)))
				channel.AddEmptyEventProcessorSettings(eventProcId);
		}

		public void RemoveAttachedEventProcessor(System.Guid eventProcId)
		{
			_channels.ForEach(channel => channel.RemoveAttachedEventProcessor(eventProcId));
		}

		public void RemoveEventProcessorSettings(System.Guid eventProcId)
		{
			_channels.ForEach(channel => channel.RemoveEventProcessorSettings(eventProcId));
		}

		public void ReplaceSettings(System.Guid eventProcId, byte[] settings)
		{
			_channels.ForEach(channel => channel.ReplaceSettings(eventProcId, settings));
		}

		public bool TryGetSettings(System.Guid eventProcId, out byte[] deserialyzeData)
		{
			deserialyzeData = null;
			return false;
		}
	}
}
