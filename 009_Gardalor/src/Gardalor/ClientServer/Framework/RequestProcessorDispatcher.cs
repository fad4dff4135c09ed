using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Gardalor.Config;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Serves one HTTP request with the processor registered for it, as the network server hands it on.
    /// A path whose first segment is a raw request name (/status, /web/..., /api/...) goes to that raw
    /// processor; any other POST carries a serialized ServerRequest and goes to the typed processor of its type,
    /// which answers in frames (see FrameHeaderBuilder).
    /// Before a processor runs, the flags of its attribute are checked: a banned client, a missing licence
    /// (NeedLicense), a missing configuration (NeedConfig), a blocked or failed server
    /// (CanExecuteWhenIncorrectState), another client version (NeedSameVersion) and wrong credentials
    /// (NeedAuth) refuse the request. A raw request is refused with an HTTP status, a typed one with the
    /// exception as its one answer frame.
    /// Processors are created per request through their public constructor; its parameters are taken from
    /// the resolver (the server's services).
    /// </summary>
    public class RequestProcessorDispatcher
    {
        private readonly IProductRequestProcessorsLocator _locator;
        private readonly Func<Type, object> _resolve;

        public RequestProcessorDispatcher(IProductRequestProcessorsLocator locator, Func<Type, object> resolve)
        {
            if (locator == null)
                throw new ArgumentNullException("locator");
            if (resolve == null)
                throw new ArgumentNullException("resolve");
            _locator = locator;
            _resolve = resolve;
            Antiflood = (resolve(typeof(AntifloodService)) as AntifloodService) ?? new AntifloodService();
        }

        public AntifloodService Antiflood { get; private set; }

        /// <summary>Serves the request and closes its response.</summary>
        public void ProcessHttpRequest(HttpListenerContext context)
        {
            try
            {
                var raw = _locator.FindRawProcessor(GetRequestName(context.Request.Url));
                if (raw != null)
                    ProcessRaw(raw, context);
                else if (string.Equals(context.Request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase))
                    ProcessTyped(context);
                else
                    context.Response.StatusCode = (int)HttpStatusCode.NotFound;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Request " + context.Request.RawUrl);
                TrySetStatus(context.Response, HttpStatusCode.InternalServerError);
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Closing the response of " + context.Request.RawUrl);
                }
            }
        }

        /// <summary>The first segment of the path: "status" for /status/?a=b.</summary>
        public static string GetRequestName(Uri url)
        {
            var path = url.AbsolutePath.Trim('/');
            var slash = path.IndexOf('/');
            return Uri.UnescapeDataString(slash < 0 ? path : path.Substring(0, slash));
        }

        private void ProcessRaw(RawRequestProcessorRegistration registration, HttpListenerContext context)
        {
            var client = context.Request.RemoteEndPoint == null ? string.Empty : context.Request.RemoteEndPoint.Address.ToString();
            if (Antiflood.IsBanned(client))
            {
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                return;
            }
            if (registration.RegInfo.NeedLicense && !IsLicensed())
            {
                WriteText(context.Response, HttpStatusCode.Forbidden, "The server has no valid licence");
                return;
            }
            AuthInfo authInfo = ReadCredentials(context.Request);
            User user = null;
            if (registration.RegInfo.NeedAuth)
            {
                if (authInfo == null || !Authenticate(authInfo, out user))
                {
                    if (authInfo != null)
                        Antiflood.RegisterFailure(client, registration.RegInfo.RequestName);
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Server\"");
                    context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    return;
                }
            }
            var processor = (RequestProcessorBase)CreateProcessor(registration.ProcessorType);
            processor.Attach(context, authInfo, user);
            processor.Execute();
        }

        private void ProcessTyped(HttpListenerContext context)
        {
            ServerRequest request;
            try
            {
                request = SerializationHelper.Deserialize(context.Request.InputStream) as ServerRequest;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "A typed request could not be read");
                request = null;
            }
            if (request == null)
            {
                context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                return;
            }
            var clientData = new ClientData(context.Request.RemoteEndPoint);
            context.Response.ContentType = "application/octet-stream";
            context.Response.SendChunked = true;
            ProcessTypedRequest(request, clientData, context.Response.OutputStream);
        }

        /// <summary>Serves one typed request and writes its answer frames to <paramref name="output"/>.</summary>
        public void ProcessTypedRequest(ServerRequest request, ClientData clientData, Stream output)
        {
            Exception refusal;
            var registration = _locator.FindTypedProcessor(request.GetType());
            if (registration == null)
                refusal = new NotSupportedException("No processor serves " + request.GetType().Name);
            else
                refusal = CheckTypedRequest(registration.RegInfo, request, clientData);
            if (refusal == null)
            {
                try
                {
                    var processor = (TypedRequestProcessor)CreateProcessor(registration.ProcessorType);
                    processor.Antiflood = Antiflood;
                    processor.Attach(clientData, output);
                    processor.Execute(request);
                    return;
                }
                catch (RequestRefusedException e)
                {
                    refusal = e.InnerException;
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Processing " + request.GetType().Name);
                    refusal = e;
                }
            }
            WriteFrame(output, refusal);
        }

        private Exception CheckTypedRequest(RequestProcessorRegInfoAttribute regInfo, ServerRequest request, ClientData clientData)
        {
            if (Antiflood.IsBanned(clientData.ClientAddress))
                return new ServerAccessDeniedException("Too many failed logins from " + clientData.ClientAddress);
            var state = GetServerState();
            if (!regInfo.CanExecuteWhenIncorrectState && state.HasValue && IsIncorrectState(state.Value))
                return new ServerRequestErrorException("The server is in state " + state.Value);
            if (regInfo.NeedLicense && !IsLicensed())
                return new ServerLicenseException("The server has no valid licence");
            if (regInfo.NeedConfig)
            {
                var config = _resolve(typeof(IGeneralConfigParamsReader)) as IGeneralConfigParamsReader;
                if (config == null || !config.ConfigExists)
                    return new ServerNotConfiguredException("The server has no configuration");
            }
            if (regInfo.NeedSameVersion)
            {
                var serverVersion = ApplicationInfo.GetVersionInfo().GetFullVersion();
                if (request.ClientVersion != serverVersion)
                    return new ServerRequestErrorException(string.Format("Client version {0} differs from server version {1}", request.ClientVersion, serverVersion));
            }
            if (regInfo.NeedAuth)
            {
                User user;
                if (request.AuthInfo == null || !Authenticate(request.AuthInfo, out user))
                {
                    Antiflood.RegisterFailure(clientData.ClientAddress, request.GetType().Name);
                    return new ServerNotAuthentificatedException("Wrong login or password");
                }
            }
            return null;
        }

        private ServerStates? GetServerState()
        {
            var states = _resolve(typeof(IServerStatesManager)) as IServerStatesManager;
            return states == null ? (ServerStates?)null : states.GetState();
        }

        /// <summary>States in which only the processors with CanExecuteWhenIncorrectState run.</summary>
        public static bool IsIncorrectState(ServerStates state)
        {
            return state == ServerStates.Blocked || state == ServerStates.StartupError || state == ServerStates.Error;
        }

        /// <summary>
        /// The licence holds only in the states that the server reaches after its licence check passed; no state
        /// (no state manager) is no licence.
        /// </summary>
        private bool IsLicensed()
        {
            var state = GetServerState();
            return state == ServerStates.Started || state == ServerStates.StartupSuccess || state == ServerStates.StartupWarning;
        }

        private bool Authenticate(AuthInfo authInfo, out User user)
        {
            user = null;
            var authorizator = _resolve(typeof(IAuthorizator)) as IAuthorizator;
            if (authorizator == null)
                return false;
            if (authorizator.AuthenticateSuperUser(authInfo))
            {
                // The super user is no user of the configuration: the processors see it as a user with its credentials.
                user = new User { Name = authInfo.UserName, Password = authInfo.Password };
                return true;
            }
            user = authorizator.TryGetAuthenticatedUser(authInfo);
            return user != null;
        }

        /// <summary>
        /// The credentials of a raw request: HTTP Basic, else the login and password parameters. The password is
        /// passed on hashed, as the configuration keeps it (a local request of the server's relay comes hashed).
        /// </summary>
        public static AuthInfo ReadCredentials(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header != null)
            {
                var plain = AuthInfoFactory.ParseAuthInfo(header);
                return plain == null ? null : AuthInfo.CreateFromStrings(plain.UserName, MD5Helper.MD5HashWithCheckEmpty(plain.Password));
            }
            var login = request.QueryString["login"];
            // The server's own relay (RawHttpDataWorker, localrequest=true) hands on the hash that it was given.
            if (login != null && request.QueryString["localrequest"] == "true")
                return AuthInfo.CreateFromStrings(login, request.QueryString["password"] ?? string.Empty);
            if (login != null)
                return AuthInfo.CreateFromStrings(login, MD5Helper.MD5HashWithCheckEmpty(request.QueryString["password"] ?? string.Empty));
            return null;
        }

        private object CreateProcessor(Type type)
        {
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var args = new object[parameters.Length];
                bool complete = true;
                for (int i = 0; i < parameters.Length && complete; i++)
                {
                    args[i] = _resolve(parameters[i].ParameterType);
                    complete = args[i] != null;
                }
                if (complete)
                    return constructor.Invoke(args);
            }
            throw new InvalidOperationException("The services to create " + type.Name + " are not registered");
        }

        private static void WriteFrame(Stream output, object answer)
        {
            var bytes = SerializationHelper.Serialize(answer);
            var header = FrameHeaderBuilder.GetBytes(bytes.Length);
            output.Write(header, 0, header.Length);
            output.Write(bytes, 0, bytes.Length);
        }

        private static void WriteText(HttpListenerResponse response, HttpStatusCode code, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = (int)code;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void TrySetStatus(HttpListenerResponse response, HttpStatusCode code)
        {
            try
            {
                response.StatusCode = (int)code;
            }
            catch (InvalidOperationException)
            {
                // The answer has begun; its status can no longer change.
            }
        }
    }
}
