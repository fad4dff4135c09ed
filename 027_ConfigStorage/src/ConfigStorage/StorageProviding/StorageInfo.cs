using System;
using Gardalor;

namespace ConfigStorage.StorageProviding
{
    /// <summary>Where a system's config storage is: its address, the server that holds it and the system's super user.</summary>
    [Serializable]
    internal class StorageInfo
    {
        public StorageInfo(AuthInfo superAuthInfo, string storageUrl, Guid serverId)
        {
            SuperAuthInfo = superAuthInfo;
            StorageUrl = storageUrl;
            ServerId = serverId;
        }

        public AuthInfo SuperAuthInfo { get; private set; }

        public string StorageUrl { get; private set; }

        public Guid ServerId { get; private set; }
    }
}
