using System;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests;

namespace Gardalor.ConfigProviding
{
    // The config storage of a single-server system, as its server serves the config provider's requests: the server is
    // its own storage, its configuration is the one it keeps (ISingleServerConfigReader / IServerConfigWriter).

    /// <summary>Who may read or change the stored configuration: the super user, or a user who may configure and is not blocked.</summary>
    public static class StorageAccess
    {
        public static void CheckCanConfigure(IAuthorizator authorizator, AuthInfo authInfo)
        {
            if (authorizator.AuthenticateSuperUser(authInfo))
                return;
            var user = authorizator.TryGetAuthenticatedUser(authInfo);
            if (user == null)
                throw new ConfigProviderAuthException("Wrong login or password");
            if (user.IsBlocked)
                throw new ConfigProviderUserBlockedException("The user " + user.Name + " is blocked");
            if (!authorizator.CanConfigure(authInfo))
                throw new ConfigProviderNoRigthsToConfigureException("The user " + user.Name + " may not configure the system");
        }

        public static CommonConfig GetConfig(ISingleServerConfigReader reader)
        {
            var stored = reader.TryGetSingleServerConfig();
            if (stored == null || stored.Config == null)
                throw new ConfigProviderException("The server has no configuration");
            return stored.Config;
        }
    }

    /// <summary>The whole configuration, from a licensed server only (else the client's licence exception: the storage without licence).</summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class GetFullConfigRequestProcessor : SingleObjectRequestProcessor<GetFullConfigRequest, CommonConfig>
    {
        private readonly ISingleServerConfigReader _reader;
        private readonly IAuthorizator _authorizator;

        public GetFullConfigRequestProcessor(ISingleServerConfigReader reader, IAuthorizator authorizator)
        {
            _reader = reader;
            _authorizator = authorizator;
        }

        protected override CommonConfig ProcessAndGetResult(GetFullConfigRequest request)
        {
            StorageAccess.CheckCanConfigure(_authorizator, request.AuthInfo);
            return StorageAccess.GetConfig(_reader);
        }
    }

    /// <summary>The storage's id, asked before the login is checked (a refused login is told by the whole config's request).</summary>
    [RequestProcessorRegInfo(NeedAuth = false, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class GetStorageIdRequestProcessor : SingleObjectRequestProcessor<GetStorageIdRequest, Guid>
    {
        private readonly ISingleServerConfigReader _reader;

        public GetStorageIdRequestProcessor(ISingleServerConfigReader reader)
        {
            _reader = reader;
        }

        protected override Guid ProcessAndGetResult(GetStorageIdRequest request)
        {
            return _reader.TryGetServerId();
        }
    }

    /// <summary>The storage's address: this server, as the client reached it.</summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class GetStorageUrlRequestProcessor : SingleObjectRequestProcessor<GetStorageUrlRequest, string>
    {
        protected override string ProcessAndGetResult(GetStorageUrlRequest request)
        {
            return request.ServerUrl;
        }
    }

    /// <summary>The storage of a single server is the server itself: it answers while the server does (before the login is checked).</summary>
    [RequestProcessorRegInfo(NeedAuth = false, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class GetStorageStatusRequestProcessor : SingleObjectRequestProcessor<GetStorageStatusRequest, StorageStatus>
    {
        protected override StorageStatus ProcessAndGetResult(GetStorageStatusRequest request)
        {
            return new StorageStatus(true, false);
        }
    }

    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class GetCommonConfigInfoRequestProcessor : SingleObjectRequestProcessor<GetCommonConfigInfoRequest, CommonConfigInfo>
    {
        private readonly ISingleServerConfigReader _reader;

        public GetCommonConfigInfoRequestProcessor(ISingleServerConfigReader reader)
        {
            _reader = reader;
        }

        protected override CommonConfigInfo ProcessAndGetResult(GetCommonConfigInfoRequest request)
        {
            var config = StorageAccess.GetConfig(_reader);
            return new CommonConfigInfo(config.RevId, config.PrevRevId, config.TimeStamp);
        }
    }

    /// <summary>
    /// Stores the configuration when it was edited from the stored revision (else ConfigStorageConfigurationSaveException:
    /// someone saved in between); the stored one gets a new revision and time. A server with the config storage (027)
    /// serves the request with the storage's save instead (its backup, the hand-off to the running server).
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class SaveConfigRequestProcessor : SingleObjectRequestProcessor<SaveConfigRequest, CommonConfigInfo>
    {
        private static readonly object Sync = new object();
        private readonly ISingleServerConfigReader _reader;
        private readonly IServerConfigWriter _writer;
        private readonly IAuthorizator _authorizator;

        public SaveConfigRequestProcessor(ISingleServerConfigReader reader, IServerConfigWriter writer, IAuthorizator authorizator)
        {
            _reader = reader;
            _writer = writer;
            _authorizator = authorizator;
        }

        protected override CommonConfigInfo ProcessAndGetResult(SaveConfigRequest request)
        {
            StorageAccess.CheckCanConfigure(_authorizator, request.AuthInfo);
            if (request.Config == null)
                throw new ConfigProviderNullableException("config");
            lock (Sync)
            {
                var stored = _reader.TryGetSingleServerConfig();
                if (stored != null && stored.Config != null && stored.Config.RevId != request.Config.RevId)
                    throw new ConfigStorageConfigurationSaveException("The configuration was changed since it was read");
                request.Config.PrevRevId = request.Config.RevId;
                request.Config.RevId = Guid.NewGuid();
                request.Config.TimeStamp = DateTime.UtcNow;
                _writer.SaveSingleServerConfig(new SingleServerConfig(request.Config));
                return new CommonConfigInfo(request.Config.RevId, request.Config.PrevRevId, request.Config.TimeStamp);
            }
        }
    }
}
