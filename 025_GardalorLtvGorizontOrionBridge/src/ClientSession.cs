using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RtInfoProviding;

namespace Gardalor.LtvGorizontOrionBridge
{
    /// <summary>The login of a video server.</summary>
    public class UserCredentials
    {
        public UserCredentials(string serverIp, int serverPort, string userName, string passwordHash, UserType userType)
        {
            ServerIp = serverIp;
            ServerPort = serverPort;
            UserName = userName;
            PasswordHash = passwordHash;
            UserType = userType;
        }

        public string ServerIp { get; private set; }

        public int ServerPort { get; private set; }

        public string UserName { get; private set; }

        public string PasswordHash { get; private set; }

        public UserType UserType { get; private set; }

        public AuthInfo GetAuthInfo()
        {
            return AuthInfo.CreateFromStrings(UserName, PasswordHash);
        }
    }

    /// <summary>The configuration that the program loaded from its video server.</summary>
    public static class Loader
    {
        public static CommonConfig ClientCmnConfig { get; set; }

        /// <summary>Opens the info channels of the loaded configuration's server (a SocketException when it does not answer).</summary>
        public static void LoadInfoChannels(AuthInfo authInfo)
        {
            var credentials = UserSession.Credentials;
            InfoChannelsHolder.Initialize(credentials.ServerIp, credentials.ServerPort, ClientCmnConfig);
            InfoChannelsHolder.EstablishInfoChannels(ClientCmnConfig, authInfo);
        }
    }

    /// <summary>Who the program works as: the user of the loaded configuration that the login names.</summary>
    public static class UserSession
    {
        public static User CurrentUser { get; private set; }

        public static UserCredentials Credentials { get; private set; }

        /// <summary>Logs in to the loaded configuration; a GardalorException when it has no such user with that password.</summary>
        public static void Login(UserCredentials credentials)
        {
            var user = new Authorizator(new CommonConfigHolder(Loader.ClientCmnConfig)).TryGetAuthenticatedUser(credentials.GetAuthInfo());
            if (user == null)
                throw new GardalorException("The server knows no user " + credentials.UserName + " with that password");
            Credentials = credentials;
            CurrentUser = user;
        }
    }

    /// <summary>What the client's plug-ins take their configuration and events from.</summary>
    public interface IConfigurationProvider
    {
        CommonConfig Config { get; }

        IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }

        void GenerateCoreEventOnServer(CoreEvent coreEvent);
    }

    /// <summary>The configuration providers of the program (the last registered is the current one).</summary>
    public static class ConfigurationProviders
    {
        private static readonly List<IConfigurationProvider> Providers = new List<IConfigurationProvider>();

        public static IConfigurationProvider Current
        {
            get { lock (Providers) return Providers.Count == 0 ? null : Providers[Providers.Count - 1]; }
        }

        public static void Register(IConfigurationProvider provider)
        {
            lock (Providers)
            {
                Providers.Remove(provider);
                Providers.Add(provider);
            }
        }
    }

    /// <summary>A thread that runs the callbacks posted to its synchronization context, one after the other.</summary>
    public interface IInvocationContext
    {
        /// <summary>Starts the context's thread.</summary>
        void Initialize();

        SynchronizationContext GetSynchronizationContext();
    }

    public interface IInvocationService
    {
        IInvocationContext CreateContext();
    }

    /// <summary>The program's services that its classes take without being handed them.</summary>
    public class ServiceLocator
    {
        private static readonly ServiceLocator Instance = new ServiceLocator();
        private readonly IInvocationService _invocationService = new InvocationService();

        public static ServiceLocator GetInstance()
        {
            return Instance;
        }

        public IInvocationService GetInvocationService()
        {
            return _invocationService;
        }

        private class InvocationService : IInvocationService
        {
            public IInvocationContext CreateContext()
            {
                return new InvocationContext();
            }
        }

        private class InvocationContext : SynchronizationContext, IInvocationContext
        {
            private readonly DataQueue<KeyValuePair<SendOrPostCallback, object>> _callbacks = new DataQueue<KeyValuePair<SendOrPostCallback, object>>(8192);
            private Thread _thread;

            public void Initialize()
            {
                if (_thread != null)
                    return;
                _thread = new Thread(Run) { IsBackground = true, Name = "Invocation context" };
                _thread.Start();
            }

            public SynchronizationContext GetSynchronizationContext()
            {
                return this;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _callbacks.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEvent(false))
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.WaitOne();
                }
            }

            private void Run()
            {
                SetSynchronizationContext(this);
                while (true)
                {
                    var callback = _callbacks.Dequeue(1000);
                    if (callback.Key == null)
                        continue;
                    try
                    {
                        callback.Key(callback.Value);
                    }
                    catch (Exception e)
                    {
                        Trace.Exception(e, "An invoked callback failed");
                    }
                }
            }
        }
    }
}
