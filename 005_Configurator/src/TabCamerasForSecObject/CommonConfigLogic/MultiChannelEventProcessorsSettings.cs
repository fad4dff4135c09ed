using Configurator.TabAutomation.ExternalSystems;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	/// <summary>
	/// No members: event processors are not edited in bulk for several channels.
	/// </summary>
	internal class MultiChannelEventProcessorsSettings : IChannelEventProcessorsSettings
	{
		public bool IsEventProcessorAttached(System.Guid eventProcId) => false;

		public void AddAttachedEventProcessor(System.Guid eventProcId) { }

		public bool HasEventProcessorSettings(System.Guid eventProcId) => false;

		public void AddEmptyEventProcessorSettings(System.Guid eventProcId) { }

		public void RemoveAttachedEventProcessor(System.Guid eventProcId) { }

		public void RemoveEventProcessorSettings(System.Guid eventProcId) { }

		public void ReplaceSettings(System.Guid eventProcId, byte[] settings) { }

		public bool TryGetSettings(System.Guid eventProcId, out byte[] deserialyzeData)
		{
			deserialyzeData = null;
			return false;
		}
	}
}
