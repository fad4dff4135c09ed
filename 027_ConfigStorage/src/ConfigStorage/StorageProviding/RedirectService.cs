using System.IO;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Util;

namespace ConfigStorage.StorageProviding
{
    /// <summary>
    /// Where the system's config storage is, as this server knows it: this server until it is told another
    /// (ModifyStorageLocation, kept in the server's Config folder). A storage request that this server does not hold the
    /// storage for goes on to the storage's server with the request client; the storage's answer, or its refusal, is
    /// this server's.
    /// </summary>
    internal class RedirectService : IService
    {
        private const int RedirectTimeoutMs = 60000;

        private readonly ISingleServerConfigReader _reader;
        private readonly IConfigSource _storage;
        private readonly CycledFileKeeper<StorageInfo> _location =
            new CycledFileKeeper<StorageInfo>(Path.Combine(DirUtils.GetBaseDirectory(), "Config", "StorageLocation.cfg"), Log.StorageLog);

        public RedirectService(ISingleServerConfigReader reader, IConfigSource storage)
        {
            _reader = reader;
            _storage = storage;
        }

        /// <summary>The storage's location; null while no other was told.</summary>
        public StorageInfo GetStorageInfo()
        {
            StorageInfo storageInfo;
            return _location.TryGetData(out storageInfo) ? storageInfo : null;
        }

        /// <summary>Whether this server holds the system's storage.</summary>
        public bool IsStorageHere
        {
            get
            {
                var storageInfo = GetStorageInfo();
                return storageInfo == null || storageInfo.ServerId == _reader.TryGetServerId();
            }
        }

        public void ModifyStorageLocation(AuthInfo authInfo, StorageInfo storageInfo)
        {
            _location.TrySaveData(storageInfo);
            Log.StorageLog.LogInfo("The storage is at " + storageInfo.StorageUrl + " (server " + storageInfo.ServerId + "), told by " + (authInfo == null ? "(none)" : authInfo.UserName));
        }

        /// <summary>The storage server's answer to the request (null for a command); its refusal is thrown.</summary>
        public object Redirect(ServerRequest request)
        {
            request.ServerUrl = GetStorageInfo().StorageUrl;
            using (var client = new ServerRequestClient(request) { TimeoutMs = RedirectTimeoutMs })
                return client.Exec();
        }

        /// <summary>The user of the credentials in the storage's configuration (the super user as a user with its credentials), or null.</summary>
        public User GetUser(AuthInfo authInfo)
        {
            var config = _storage.GetConfig();
            return config.CheckSuperUser(authInfo) ? new User { Name = authInfo.UserName, Password = authInfo.Password } : config.GetAuthorizedUser(authInfo);
        }
    }
}
