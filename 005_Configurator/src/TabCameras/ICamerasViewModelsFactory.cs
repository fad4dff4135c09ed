/*
 * Declares factories for the camera tab's view models. Most take an IChannelSettings or one of its
 * parts, a BasicCameraSettingsVm and an IDeviceInfoProvider. Editors built from the same arguments
 * therefore share them. The SecObject editors take a SecObject and an IAccessRightProvider
 * instead.
 */
using Gardalor.Config;
using Configurator.MainMenu;
using Configurator.SettingsValidator.Connection;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabAnalyze;
using Configurator.TabCameras.TabArchive;
using Configurator.TabCameras.TabConnection;
using Configurator.TabCameras.TabMotionDetection;
using Configurator.TabCameras.TestConnection;
using Configurator.TabCamerasForSecObject;
using Configurator.TabPermissions;

namespace Configurator.TabCameras
{
    internal interface ICamerasViewModelsFactory
    {
        /// <summary>
        /// Same signature as in IPermissionsViewModelsFactory.
        /// </summary>
        GroupsPermissionsToOneChannelEditorVm CreateGroupsPermissionsToOneChannelEditorVm(bool applyChangesImmidiate, BasicCameraSettingsVm basicCameraSettingsVm, IPermissionsToOneChannelSettings permissionsToOneChannelSettings);
        /// <summary>
        /// The only factory here taking a ChannelTestValidator.
        /// </summary>
        ChannelConnectionTestingVm CreateChannelConnectionTestingVm(IChannelSettings channelSettings, ChannelTestValidator testingValidator, BasicCameraSettingsVm basicCameraSettingsVm, IDeviceInfoProvider deviceInfoProvider);
        /// <summary>
        /// Motion, archive, connection and analyze editors share one parameter list.
        /// </summary>
        MotionDetectionSettingsVm CreateMotionDetectionSettingsVm(IChannelSettings channelSettings, BasicCameraSettingsVm basicCameraSettingsVm, IDeviceInfoProvider deviceInfoProvider);
        ArchiveSettingsEditorVm CreateArchiveSettingsEditorVm(IChannelSettings channelSettings, BasicCameraSettingsVm basicCameraSettingsVm, IDeviceInfoProvider deviceInfoProvider);
        ConnectionSettingsVm CreateConnectionSettingsVm(IChannelSettings channelSettings, BasicCameraSettingsVm basicCameraSettingsVm, IDeviceInfoProvider deviceInfoProvider);
        ChannelAnalyzeSettingsVm CreateChannelAnalyzeSettingsVm(IChannelSettings channelSettings, BasicCameraSettingsVm basicCameraSettingsVm, IDeviceInfoProvider deviceInfoProvider);
        /// <summary>
        /// SecObject editors; the group editor also takes a title string.
        /// </summary>
        ObjectInfoVm CreateObjectInfoVm(SecObject secObj, IDeviceInfoProvider channelDeviceInfoProvider, IAccessRightProvider accessProvider);
        ChannelsGroupEditorVm CreateChannelsGroupEditorVm(SecObject secObj, IAccessRightProvider accessProvider, IDeviceInfoProvider deviceInfoProvider, string title);
        /// <summary>
        /// channelsCountInfoText defaults to null, so callers may leave it out.
        /// </summary>
        ChannelSettingsEditorVm CreateChannelSettingsEditorVm(BasicCameraSettingsVm basicCameraSettingsVm, IChannelSettings channelSettings, IPermissionsToOneChannelSettings permissionsToOneChannelSettings, IDeviceInfoProvider deviceInfoProvider, string channelsCountInfoText = null);
        /// <summary>
        /// The washer, IO, PTZ, sound and main settings factories take only the connection part,
        /// not the whole IChannelSettings; the main one also takes the server binding.
        /// </summary>
        WasherSettingsVm CreateWasherSettingsVm(IDeviceInfoProvider deviceInfoProvider, IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm);
        IoSettingsVm CreateIoSettingsVm(IDeviceInfoProvider deviceInfoProvider, IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm);
        PtzSettingsVm CreatePtzSettingsVm(IDeviceInfoProvider deviceInfoProvider, IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm);
        SoundSettingsVm CreateSoundSettingsVm(IDeviceInfoProvider deviceInfoProvider, IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm);
        MainChannelSettingsVm CreateMainChannelSettingsVm(IChannelToServersBinding channelToServersBinding, IDeviceInfoProvider deviceInfoProvider, IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm);
    }
}
