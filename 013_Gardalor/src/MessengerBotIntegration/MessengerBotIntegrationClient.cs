using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;

namespace Gardalor.MessengerBotIntegration
{
    /// <summary>
    /// The body of a request to the bot service (what a request does not need stays unset).
    /// </summary>
    public class BotServiceRequest
    {
        public AccountCredential Account { get; set; }

        public Guid SystemToken { get; set; }

        public string Login { get; set; }

        public ConfirmationCodeType CodeType { get; set; }

        public int Code { get; set; }

        public BotUser User { get; set; }
    }

    /// <summary>
    /// The client of the messenger bot service: each request is an HTTP POST of a BotServiceRequest (XML) to
    /// <c>&lt;url&gt;api/&lt;request&gt;</c>; the answer's HTTP status gives the result, its body the data. The url is the
    /// text of the file "BotUrl" in the settings folder, else the default.
    /// </summary>
    public class MessengerBotIntegrationClient : IBotServiceProvider
    {
        public const string BotUrlFileName = "BotUrl";
        public const string DefaultBotUrl = "https://botservice.example/";

        private readonly string _settingsFolder;
        private string _botUrl;

        public MessengerBotIntegrationClient()
            : this(AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        public MessengerBotIntegrationClient(string settingsFolder)
        {
            _settingsFolder = settingsFolder;
        }

        /// <summary>The bot service's address, read once from the "BotUrl" file.</summary>
        public string BotUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_botUrl))
                {
                    var path = Path.Combine(_settingsFolder ?? string.Empty, BotUrlFileName);
                    _botUrl = File.Exists(path) ? File.ReadAllText(path).Trim() : DefaultBotUrl;
                }

                return _botUrl;
            }
            set { _botUrl = value; }
        }

        public Task<BotServiceResponse> RegisterAccountAsync(AccountCredential account)
        {
            return Send("RegisterAccount", new BotServiceRequest { Account = account });
        }

        public Task<BotServiceResponse> CreateConfirmationCodeAsync(string login, ConfirmationCodeType codeType)
        {
            return Send("CreateConfirmationCode", new BotServiceRequest { Login = login, CodeType = codeType });
        }

        public Task<BotServiceResponse> ValidateConfirmationCodeAsync(string login, int code)
        {
            return Send("ValidateConfirmationCode", new BotServiceRequest { Login = login, Code = code });
        }

        public Task<BotServiceResponse> UpdatePassword(AccountCredential account, int code)
        {
            return Send("UpdatePassword", new BotServiceRequest { Account = account, Code = code });
        }

        public Task<BotServiceResponse<BotServiceLicenceParameters>> GetSubscriptionParameters(AccountCredential account, Guid systemToken)
        {
            return GetSubscriptionParameters(account, account?.UserName, systemToken);
        }

        public Task<BotServiceResponse<BotServiceLicenceParameters>> GetSubscriptionParameters(AccountCredential account, string login, Guid systemToken)
        {
            return Send<BotServiceLicenceParameters>("GetSubscriptionParameters",
                new BotServiceRequest { Account = account, Login = login, SystemToken = systemToken });
        }

        public Task<BotServiceResponse> Logout(AccountCredential account, Guid systemToken)
        {
            return Send("Logout", new BotServiceRequest { Account = account, SystemToken = systemToken });
        }

        public Task<BotServiceResponse> SendInviteAsync(AccountCredential account, Guid systemToken, BotUser user)
        {
            return Send("SendInvite", new BotServiceRequest { Account = account, SystemToken = systemToken, User = user });
        }

        public Task<BotServiceResponse<List<BotUser>>> GetUsersAsync(AccountCredential account, Guid systemToken)
        {
            return Send<List<BotUser>>("GetUsers", new BotServiceRequest { Account = account, SystemToken = systemToken });
        }

        public Task<BotServiceResponse> RegisterUserAsync(AccountCredential account, Guid systemToken, BotUser user)
        {
            return Send("RegisterUser", new BotServiceRequest { Account = account, SystemToken = systemToken, User = user });
        }

        public Task<BotServiceResponse> UpdateUserAsync(AccountCredential account, Guid systemToken, BotUser user)
        {
            return Send("UpdateUser", new BotServiceRequest { Account = account, SystemToken = systemToken, User = user });
        }

        public Task<BotServiceResponse> DeleteUserAsync(AccountCredential account, Guid systemToken, BotUser user)
        {
            return Send("DeleteUser", new BotServiceRequest { Account = account, SystemToken = systemToken, User = user });
        }

        private async Task<BotServiceResponse> Send(string request, BotServiceRequest body)
        {
            return await Send<object>(request, body).ConfigureAwait(false);
        }

        private async Task<BotServiceResponse<T>> Send<T>(string request, BotServiceRequest body)
        {
            HttpWebResponse answer;
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(BotUrl), "api/" + request));
                webRequest.Method = "POST";
                webRequest.ContentType = "application/xml; charset=utf-8";
                var bytes = Encoding.UTF8.GetBytes(ToXml(body));
                using (var stream = await webRequest.GetRequestStreamAsync().ConfigureAwait(false))
                    await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                answer = (HttpWebResponse)await webRequest.GetResponseAsync().ConfigureAwait(false);
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                answer = (HttpWebResponse)ex.Response;
            }
            catch (WebException)
            {
                return new BotServiceResponse<T>(ResultStatus.ConnectionError);
            }

            using (answer)
            {
                var status = BotServiceResponse.FromHttpStatus(answer.StatusCode);
                if (status != ResultStatus.Ok || typeof(T) == typeof(object))
                    return new BotServiceResponse<T>(status);
                using (var reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
                    return new BotServiceResponse<T>(status, FromXml<T>(await reader.ReadToEndAsync().ConfigureAwait(false)));
            }
        }

        public static string ToXml<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T FromXml<T>(string text)
        {
            using (var reader = new StringReader(text))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
