using System;
using System.Collections.Generic;
using Gardalor.Config.XmlSerialization;
using Gardalor.Proxy;

namespace Gardalor.MessengerBotIntegrationDTO
{
    /// <summary>The company's account at the messenger bot service (its e-mail and the MD5 of its password).</summary>
    [Serializable]
    public class AccountCredential
    {
        public string UserName { get; set; }

        public string PasswordHash { get; set; }
    }

    /// <summary>The system's link to the messenger bot service, kept in the common config.</summary>
    [Serializable]
    public class BotServiceSettings
    {
        /// <summary>No account yet: the integration is off.</summary>
        public BotServiceSettings()
        {
            CompanyAccount = new AccountCredential();
            ProxySettings = new ProxySettings();
            IsBotServiceIntegrationDisabled = true;
        }

        /// <summary>An authorized account: the integration is on.</summary>
        public BotServiceSettings(AccountCredential companyAccount, Guid systemToken, ProxySettings proxySettings)
        {
            CompanyAccount = companyAccount;
            SystemToken = systemToken;
            ProxySettings = proxySettings ?? new ProxySettings();
        }

        public AccountCredential CompanyAccount { get; set; }

        /// <summary>The id under which the bot service knows this system.</summary>
        public Guid SystemToken { get; set; }

        public ProxySettings ProxySettings { get; set; }

        public bool IsBotServiceIntegrationDisabled { get; set; }
    }
}

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    /// <summary>The messengers through which the bot reaches a user.</summary>
    public enum MessengersChannelType
    {
        TelegramBot,
        VKBot,
        EmailBot
    }

    /// <summary>The subscription of the company's account at the bot service.</summary>
    public class BotServiceLicenceParameters
    {
        public string Login { get; set; }

        public int CurrentUsersCount { get; set; }

        public int MaxUserCount { get; set; }

        public DateTime ExpirationDateTimeUtc { get; set; }
    }

    /// <summary>The system's config as the bot service is told it (servers, channels, users and their rights).</summary>
    public class MessengerCommonConfig
    {
        public IEnumerable<XmlServerInfo> Servers { get; set; }

        public string ServerVersion { get; set; }

        public string ProductType { get; set; }

        public IEnumerable<XmlChannelInfo> Channels { get; set; }

        public IEnumerable<UserInfo> Users { get; set; }

        public IEnumerable<UserGroupInfo> UserGroups { get; set; }
    }

    public class UserInfo
    {
        public Guid Id { get; set; }

        public bool IsBlocked { get; set; }

        public string Name { get; set; }

        public string PassHash { get; set; }

        public Guid UserGroup { get; set; }
    }

    public class UserGroupInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool CanAccessArchiveMarks { get; set; }

        public bool CanAccessReports { get; set; }

        public bool CanReceiveSound { get; set; }

        public bool CanUseArchiveExport { get; set; }

        public int PtzPriorityLevel { get; set; }

        public IEnumerable<Guid> ForbiddenArchiveChannels { get; set; }

        public IEnumerable<Guid> ForbiddenRealtimeChannels { get; set; }

        public IEnumerable<Guid> ForbiddenAnaliticModules { get; set; }

        public IEnumerable<Guid> ForbiddenPlans { get; set; }

        public bool CanAccessPlans { get; set; }

        public bool CanAccessSearch { get; set; }

        public bool CanAccessToAllUsersInUnifiedLog { get; set; }

        public bool CanAccessUnifiedLog { get; set; }

        public bool CanBrowsingVideowall { get; set; }

        public bool CanConfigureVideowall { get; set; }

        public bool CanChangeChannelMode { get; set; }

        public bool CanExportVideoToAvi { get; set; }

        public bool CanManageRec { get; set; }

        public bool CanPtz { get; set; }

        public bool CanTransmitSound { get; set; }
    }
}

namespace Gardalor.Config.XmlSerialization
{
    /// <summary>A server as the bot service is told it.</summary>
    public class XmlServerInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>"ip:port" of the server.</summary>
        public string Url { get; set; }
    }

    /// <summary>A camera as the bot service is told it.</summary>
    public class XmlChannelInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsDisabled { get; set; }

        public Guid AttachedToServer { get; set; }

        public bool IsSoundOn { get; set; }

        public bool IsArchivingEnabled { get; set; }

        public bool IsPtzOn { get; set; }

        public bool IsTransmitSoundOn { get; set; }

        public string ArchiveMode { get; set; }
    }
}
