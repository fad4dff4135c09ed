using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;

namespace Gardalor.MessengerBotIntegration
{
    /// <summary>
    /// The bot's users of this system, through the bot service client with the account of the common config's
    /// bot settings; the last list read and the changes accepted since are kept for the e-mail checks.
    /// </summary>
    public class BotUsersStorage : IBotUsersStorage
    {
        private readonly IBotServiceProvider _client;
        private readonly ICommonConfigReader _configReader;
        private readonly List<BotUser> _users = new List<BotUser>();

        public BotUsersStorage(IBotServiceProvider client, ICommonConfigReader configReader)
        {
            _client = client;
            _configReader = configReader;
        }

        private BotServiceSettings Settings
        {
            get { return _configReader.GetCommonConfig()?.BotServiceSettings ?? new BotServiceSettings(); }
        }

        public Task ReadFromFileSettingsIfNeced()
        {
            return Task.FromResult((_client as MessengerBotIntegrationClient)?.BotUrl);
        }

        public async Task<BotServiceResponse<ICollection<BotUser>>> GetBotUsersAsync()
        {
            var settings = Settings;
            var answer = await _client.GetUsersAsync(settings.CompanyAccount, settings.SystemToken).ConfigureAwait(false);
            if (answer.GetResultStatus() != ResultStatus.Ok)
                return new BotServiceResponse<ICollection<BotUser>>(answer.GetResultStatus());
            lock (_users)
            {
                _users.Clear();
                _users.AddRange(answer.Data ?? new List<BotUser>());
                return new BotServiceResponse<ICollection<BotUser>>(ResultStatus.Ok, _users.ToList());
            }
        }

        public async Task<BotServiceResponse> RegisterUserAsync(BotUser user)
        {
            var settings = Settings;
            var answer = await _client.RegisterUserAsync(settings.CompanyAccount, settings.SystemToken, user).ConfigureAwait(false);
            if (answer.GetResultStatus() == ResultStatus.Ok)
                lock (_users)
                    _users.Add(user);
            return answer;
        }

        public async Task<BotServiceResponse> UpdateUserAsync(BotUser user)
        {
            var settings = Settings;
            var answer = await _client.UpdateUserAsync(settings.CompanyAccount, settings.SystemToken, user).ConfigureAwait(false);
            if (answer.GetResultStatus() == ResultStatus.Ok)
                lock (_users)
                {
                    _users.RemoveAll(u => u.Token == user.Token);
                    _users.Add(user);
                }
            return answer;
        }

        public async Task<BotServiceResponse> DeleteUserAsync(BotUser user)
        {
            var settings = Settings;
            var answer = await _client.DeleteUserAsync(settings.CompanyAccount, settings.SystemToken, user).ConfigureAwait(false);
            if (answer.GetResultStatus() == ResultStatus.Ok)
                lock (_users)
                    _users.RemoveAll(u => u.Token == user.Token);
            return answer;
        }

        public IEnumerable<BotUser> GetCachedBotUsers()
        {
            lock (_users)
                return _users.ToList();
        }

        public void ClearBotUsers()
        {
            lock (_users)
                _users.Clear();
        }
    }
}
