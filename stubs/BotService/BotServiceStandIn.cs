// Stand-in for the messenger bot service (an outside web service that cannot be had here). It answers the
// requests of Gardalor.MessengerBotIntegration.MessengerBotIntegrationClient (POST <url>api/<request>, XML bodies)
// from memory: company accounts with their confirmation codes, and the bot users of each system.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.DataTransferObject;

namespace BotServiceStandIn
{
    public sealed class BotServiceStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _sync = new object();
        private readonly Dictionary<string, string> _accounts = new Dictionary<string, string>();
        private readonly HashSet<string> _confirmedAccounts = new HashSet<string>();
        private readonly Dictionary<string, int> _codes = new Dictionary<string, int>();
        private readonly Dictionary<Guid, List<BotUser>> _users = new Dictionary<Guid, List<BotUser>>();
        private readonly Random _random = new Random();

        public BotServiceStandIn(int maxUsers = 10)
        {
            MaxUsers = maxUsers;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public int MaxUsers { get; }

        /// <summary>The confirmation code last sent to the e-mail (what the user would read in his mail).</summary>
        public int CodeSentTo(string login)
        {
            lock (_sync)
                return _codes[login];
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    var request = MessengerBotIntegrationClient.FromXml<BotServiceRequest>(body);
                    object data;
                    HttpStatusCode status;
                    lock (_sync)
                        status = Process(context.Request.Url.AbsolutePath.Split('/').Last(), request, out data);
                    context.Response.StatusCode = (int)status;
                    if (data != null)
                    {
                        var bytes = Encoding.UTF8.GetBytes(ToXml(data));
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                }
                context.Response.Close();
            }
        }

        private static string ToXml(object data)
        {
            var list = data as List<BotUser>;
            return list != null ? MessengerBotIntegrationClient.ToXml(list) : MessengerBotIntegrationClient.ToXml((BotServiceLicenceParameters)data);
        }

        private bool Authorized(BotServiceRequest request)
        {
            string hash;
            return request.Account != null && request.Account.UserName != null && _accounts.TryGetValue(request.Account.UserName, out hash)
                   && hash == request.Account.PasswordHash && _confirmedAccounts.Contains(request.Account.UserName);
        }

        private List<BotUser> UsersOf(Guid systemToken)
        {
            List<BotUser> users;
            if (!_users.TryGetValue(systemToken, out users))
                _users[systemToken] = users = new List<BotUser>();
            return users;
        }

        private HttpStatusCode Process(string name, BotServiceRequest request, out object data)
        {
            data = null;
            switch (name)
            {
                case "RegisterAccount":
                    if (_accounts.ContainsKey(request.Account.UserName))
                        return HttpStatusCode.Conflict;
                    _accounts[request.Account.UserName] = request.Account.PasswordHash;
                    return HttpStatusCode.OK;
                case "CreateConfirmationCode":
                    if (request.Login == null || !_accounts.ContainsKey(request.Login))
                        return HttpStatusCode.BadRequest;
                    _codes[request.Login] = _random.Next(100000, 999999);
                    return HttpStatusCode.OK;
                case "ValidateConfirmationCode":
                    int code;
                    if (!_codes.TryGetValue(request.Login ?? string.Empty, out code))
                        return HttpStatusCode.BadRequest;
                    if (code != request.Code)
                        return HttpStatusCode.PreconditionFailed;
                    _codes.Remove(request.Login);
                    _confirmedAccounts.Add(request.Login);
                    return HttpStatusCode.OK;
                case "UpdatePassword":
                    if (!_codes.TryGetValue(request.Account.UserName, out code) || code != request.Code)
                        return HttpStatusCode.PreconditionFailed;
                    _codes.Remove(request.Account.UserName);
                    _accounts[request.Account.UserName] = request.Account.PasswordHash;
                    return HttpStatusCode.OK;
            }

            if (!Authorized(request))
                return HttpStatusCode.InternalServerError;
            var users = UsersOf(request.SystemToken);
            switch (name)
            {
                case "GetSubscriptionParameters":
                    data = new BotServiceLicenceParameters
                    {
                        Login = request.Login ?? request.Account.UserName,
                        CurrentUsersCount = users.Count,
                        MaxUserCount = MaxUsers,
                        ExpirationDateTimeUtc = DateTime.UtcNow.Date.AddYears(1)
                    };
                    return HttpStatusCode.OK;
                case "Logout":
                    return HttpStatusCode.OK;
                case "GetUsers":
                    data = users.ToList();
                    return HttpStatusCode.OK;
                case "RegisterUser":
                    if (users.Any(u => string.Equals(u.Email, request.User.Email, StringComparison.OrdinalIgnoreCase)))
                        return HttpStatusCode.Conflict;
                    if (users.Count >= MaxUsers)
                        return HttpStatusCode.Forbidden;
                    users.Add(request.User);
                    return HttpStatusCode.OK;
                case "UpdateUser":
                case "SendInvite":
                case "DeleteUser":
                    var index = users.FindIndex(u => u.Token == request.User.Token);
                    if (index < 0)
                        return HttpStatusCode.NotFound;
                    if (name == "UpdateUser")
                        users[index] = request.User;
                    else if (name == "DeleteUser")
                        users.RemoveAt(index);
                    return HttpStatusCode.OK;
                default:
                    return HttpStatusCode.NotFound;
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
