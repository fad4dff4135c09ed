using Configurator.TabAutomation.ExternalSystems;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	/// <summary>
	/// No members: event processors are not edited in bulk for several channels.
	/// </summary>
	internal class MultiChannelEventProcessorsSettings : IChannelEventProcessorsSettings
	{
	}
}
