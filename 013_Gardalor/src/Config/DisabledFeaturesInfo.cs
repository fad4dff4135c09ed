using System;
using Gardalor.Config;

namespace Gardalor.Config
{
    /// <summary>
    /// The features that the licence and the edition leave out, as the clients (the configurator) read them. The
    /// client's host fills the flags from the server's licence; with no licence key (HardwareKeyId unset) the key
    /// counts as the default one and the features that need a key stay off.
    /// </summary>
    [Serializable]
    public class SecureDisabledFeaturesInfo
    {
        /// <summary>The id of the licence key; null while the server has no licence.</summary>
        public string HardwareKeyId { get; set; }

        public bool IsProEdition { get; set; }

        public bool ServiceAvailableFeaturesExpired { get; set; }

        public bool ServersDisabled { get; set; }
        public bool JuniorAdminDisabled { get; set; }
        public bool PlansDisabled { get; set; }
        public bool AnalyticsDisabled { get; set; }
        public bool ArchiveThinningDisabledFlag { get; set; }
        public bool ArchiveReplicationDisabled { get; set; }
        public bool DublicateArchiveDisabled { get; set; }
        public bool MasterDirectorArchivingEnabled { get; set; }
        public bool RemoteDesktopDisabled { get; set; }
        public bool DomainUsersDisabled { get; set; }
        public bool ActiveDirectoryDisabled { get; set; }
        public bool WorkModeDisabled { get; set; }
        public bool PtzPriorityDisabled { get; set; }
        public bool MessengerFeaturesDisabled { get; set; }
        public bool IcecreamOrCompactWidgetDisabled { get; set; }
        public bool Collaboration { get; set; }
        public bool IgnoreAdminFlag { get; set; }

        public bool HardwareKeyIsDefault() { return string.IsNullOrEmpty(HardwareKeyId); }
        public bool IsPro() { return IsProEdition; }
        public bool IsServiceAvailableFeaturesExpired() { return ServiceAvailableFeaturesExpired; }
        public bool IsServersDisabled() { return ServersDisabled; }
        public bool IsJuniorAdminDisabled() { return JuniorAdminDisabled; }
        public bool DisableJuniorAdmin() { return JuniorAdminDisabled; }
        public bool IsPlansDisabled() { return PlansDisabled; }
        public bool DisablePlans() { return PlansDisabled; }
        public bool DisabledPlans { get { return PlansDisabled; } }
        public bool IsAnalyticsDisabled() { return AnalyticsDisabled; }
        public bool DisableAnalytics() { return AnalyticsDisabled; }
        public bool AnalyticsModule { get { return AnalyticsDisabled; } }
        public bool IsArchiveThinningDisabled() { return ArchiveThinningDisabledFlag; }
        public bool DisabledArchThinning() { return ArchiveThinningDisabledFlag; }
        public bool ArchiveThinningDisabled { get { return ArchiveThinningDisabledFlag; } }
        public bool IsArchiveReplicationDisabled() { return ArchiveReplicationDisabled; }
        public bool IsDublicateArchiveDisabled() { return DublicateArchiveDisabled; }
        public bool IsMasterDirectorArchivingEnabled() { return MasterDirectorArchivingEnabled; }
        public bool IsRemoteDesktopDisabled() { return RemoteDesktopDisabled; }
        public bool IsDomainUsersDisabled() { return DomainUsersDisabled; }
        public bool IsAdReadDisabled() { return ActiveDirectoryDisabled; }
        public bool IsActiveDirectoryDisabled() { return ActiveDirectoryDisabled; }
        public bool DisabledWorkMode { get { return WorkModeDisabled; } }
        public bool DisabledPtzPriority { get { return PtzPriorityDisabled; } }
        public bool DisabledMessengerFeatures { get { return MessengerFeaturesDisabled; } }
        public bool DisabledIcecreamOrCompactWidget { get { return IcecreamOrCompactWidgetDisabled; } }
        public bool IsCollaboration { get { return Collaboration; } }
        public bool TryIgnoreAdminFlag() { return IgnoreAdminFlag; }

        /// <summary>Nothing is left out (a licence key is there and no flag is set).</summary>
        public bool AreAllFeaturesEnabled()
        {
            return !HardwareKeyIsDefault() && !ServiceAvailableFeaturesExpired && !ServersDisabled && !JuniorAdminDisabled
                   && !PlansDisabled && !AnalyticsDisabled && !ArchiveThinningDisabledFlag && !ArchiveReplicationDisabled
                   && !DublicateArchiveDisabled && !RemoteDesktopDisabled && !DomainUsersDisabled && !ActiveDirectoryDisabled
                   && !WorkModeDisabled && !PtzPriorityDisabled && !MessengerFeaturesDisabled && !IcecreamOrCompactWidgetDisabled;
        }
    }

    /// <summary>The feature flags as the older (licence-file) screens take them.</summary>
    [Serializable]
    public class FeaturesInfoForOldLic : SecureDisabledFeaturesInfo
    {
    }
}
