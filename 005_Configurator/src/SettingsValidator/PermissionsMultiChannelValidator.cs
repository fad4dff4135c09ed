/*
 * Adapts the one-channel permissions settings to the multi-channel validator interface; both
 * counts come from the same channel count, so they are always equal and the nullable one is never
 * null.
 */
using Configurator.Common;
using Configurator.TabPermissions;
using Configurator.Utils;

namespace Configurator.SettingsValidator
{
	internal class PermissionsMultiChannelValidator : IMultiChannelValidator
	{
		public PermissionsMultiChannelValidator(IPermissionsToOneChannelSettings permissionsToOneChannelSettings)
		{
			this._permissionsToOneChannelSettings = permissionsToOneChannelSettings;
		}

		public int? GetCountOfChannelsWithFeatureEnabled()
		{
			return new int?(this._permissionsToOneChannelSettings.GetCountOfChannels());
		}

		public int GetAllChannelsCount()
		{
			return this._permissionsToOneChannelSettings.GetCountOfChannels();
		}

		private readonly IPermissionsToOneChannelSettings _permissionsToOneChannelSettings;
	}
}
