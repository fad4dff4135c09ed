using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    /// <summary>The state of a system's config storage as a server sees it: whether the storage answers and whether the address the server keeps for it is right.</summary>
    [Serializable]
    public class StorageStatus
    {
        /// <summary>A storage that does not answer.</summary>
        public static StorageStatus NonActive
        {
            get { return new StorageStatus(false, false); }
        }

        public StorageStatus(bool isActive, bool storageUrlIsWrong)
        {
            IsActive = isActive;
            StorageUrlIsWrong = storageUrlIsWrong;
        }

        public bool IsActive { get; private set; }

        public bool StorageUrlIsWrong { get; private set; }
    }

    /// <summary>The revision of a stored configuration.</summary>
    [Serializable]
    public class CommonConfigInfo
    {
        public CommonConfigInfo(Guid revId, DateTime timeStamp)
        {
            RevId = revId;
            TimeStamp = timeStamp;
        }

        public CommonConfigInfo(Guid revId, Guid prevRevId, DateTime timeStamp) : this(revId, timeStamp)
        {
            PrevRevId = prevRevId;
        }

        public Guid RevId { get; private set; }

        /// <summary>The revision that this one was saved over.</summary>
        public Guid PrevRevId { get; private set; }

        public DateTime TimeStamp { get; private set; }
    }

    /// <summary>When each server of the system last reached the config storage, and the storage's time then.</summary>
    [Serializable]
    public class TimedServersConnectionsInfo
    {
        public TimedServersConnectionsInfo(DateTime currentStorageTimeUtc, Dictionary<Guid, DateTime> serverToLastConfigStorageConnectionTimeMap)
        {
            CurrentStorageTimeUtc = currentStorageTimeUtc;
            ServerToLastConfigStorageConnectionTimeMap = serverToLastConfigStorageConnectionTimeMap;
        }

        public DateTime CurrentStorageTimeUtc { get; private set; }

        public Dictionary<Guid, DateTime> ServerToLastConfigStorageConnectionTimeMap { get; private set; }
    }

    /// <summary>The config storage refused or failed an operation.</summary>
    [Serializable]
    public class ConfigStorageException : ConfigProviderException
    {
        public ConfigStorageException(string message)
            : base(message)
        {
        }

        public ConfigStorageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ConfigStorageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>The config storage refused the login.</summary>
    [Serializable]
    public class ConfigStorageAuthException : ConfigStorageException
    {
        public ConfigStorageAuthException(string message)
            : base(message)
        {
        }

        protected ConfigStorageAuthException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>The config storage refused a user who may not configure the system.</summary>
    [Serializable]
    public class ConfigStorageNoRigthsToConfigureException : ConfigStorageException
    {
        public ConfigStorageNoRigthsToConfigureException(string message)
            : base(message)
        {
        }

        protected ConfigStorageNoRigthsToConfigureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>A server of the system that is attached to the storage is already in the storage's system.</summary>
    [Serializable]
    public class ConfigStorageServerAlreadyExistsException : ConfigStorageException
    {
        public ConfigStorageServerAlreadyExistsException(string message)
            : base(message)
        {
        }

        protected ConfigStorageServerAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
