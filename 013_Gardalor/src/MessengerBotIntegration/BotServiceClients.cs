using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;

namespace Gardalor.Config
{
    /// <summary>The requests of the messenger bot service: the company's account and the bot's users.</summary>
    public interface IBotServiceClient
    {
        Task<BotServiceResponse> RegisterAccountAsync(AccountCredential account);

        Task<BotServiceResponse> CreateConfirmationCodeAsync(string login, ConfirmationCodeType codeType);

        Task<BotServiceResponse> ValidateConfirmationCodeAsync(string login, int code);

        Task<BotServiceResponse> UpdatePassword(AccountCredential account, int code);

        Task<BotServiceResponse<BotServiceLicenceParameters>> GetSubscriptionParameters(AccountCredential account, Guid systemToken);

        Task<BotServiceResponse<BotServiceLicenceParameters>> GetSubscriptionParameters(AccountCredential account, string login, Guid systemToken);

        Task<BotServiceResponse> Logout(AccountCredential account, Guid systemToken);

        Task<BotServiceResponse> SendInviteAsync(AccountCredential account, Guid systemToken, BotUser user);

        Task<BotServiceResponse<List<BotUser>>> GetUsersAsync(AccountCredential account, Guid systemToken);

        Task<BotServiceResponse> RegisterUserAsync(AccountCredential account, Guid systemToken, BotUser user);

        Task<BotServiceResponse> UpdateUserAsync(AccountCredential account, Guid systemToken, BotUser user);

        Task<BotServiceResponse> DeleteUserAsync(AccountCredential account, Guid systemToken, BotUser user);
    }

    /// <summary>The bot service client as the client programs' host gives it.</summary>
    public interface IBotServiceProvider : IBotServiceClient
    {
    }

    /// <summary>The bot's users of this system: read from the bot service, kept here between requests.</summary>
    public interface IBotUsersStorage
    {
        /// <summary>Reads the bot service's address from its settings file when it has not been read yet.</summary>
        Task ReadFromFileSettingsIfNeced();

        Task<BotServiceResponse<ICollection<BotUser>>> GetBotUsersAsync();

        Task<BotServiceResponse> RegisterUserAsync(BotUser user);

        Task<BotServiceResponse> UpdateUserAsync(BotUser user);

        Task<BotServiceResponse> DeleteUserAsync(BotUser user);

        /// <summary>The users of the last answer and of the changes since (no request).</summary>
        IEnumerable<BotUser> GetCachedBotUsers();

        void ClearBotUsers();
    }
}

namespace Gardalor.MessengerBotIntegration
{
    /// <summary>Why the bot service sends a confirmation code to an e-mail.</summary>
    public enum ConfirmationCodeType
    {
        Registration,
        ChangePassword
    }
}
