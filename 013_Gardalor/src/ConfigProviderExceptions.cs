using System;
using System.Runtime.Serialization;

namespace Gardalor
{
    // The refusals of a config provider, each a case that the configurator tells apart.

    /// <summary>Wrong login or password.</summary>
    [Serializable]
    public class ConfigProviderAuthException : ConfigProviderException
    {
        public ConfigProviderAuthException(string message) : base(message) { }
        protected ConfigProviderAuthException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The user may not configure the system.</summary>
    [Serializable]
    public class ConfigProviderNoRigthsToConfigureException : ConfigProviderException
    {
        public ConfigProviderNoRigthsToConfigureException(string message) : base(message) { }
        protected ConfigProviderNoRigthsToConfigureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The user is blocked.</summary>
    [Serializable]
    public class ConfigProviderUserBlockedException : ConfigProviderException
    {
        public ConfigProviderUserBlockedException(string message) : base(message) { }
        protected ConfigProviderUserBlockedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The stored configuration is damaged.</summary>
    [Serializable]
    public class ConfigProviderStorageCorruptedException : ConfigProviderException
    {
        public ConfigProviderStorageCorruptedException(string message) : base(message) { }
        protected ConfigProviderStorageCorruptedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The server has no valid licence.</summary>
    [Serializable]
    public class ConfigProviderLicenceException : ConfigProviderException
    {
        public ConfigProviderLicenceException(string message) : base(message) { }
        protected ConfigProviderLicenceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The server could not be reached.</summary>
    [Serializable]
    public class ConfigProviderServConnException : ConfigProviderException
    {
        public ConfigProviderServConnException(string message) : base(message) { }
        protected ConfigProviderServConnException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>An address names this machine (localhost or a loopback) where another machine must reach it.</summary>
    [Serializable]
    public class ConfigProviderLocalHostException : ConfigProviderException
    {
        public ConfigProviderLocalHostException(string message) : base(message) { }
        protected ConfigProviderLocalHostException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The configuration could not be saved.</summary>
    [Serializable]
    public class ConfigProviderSaveConfigurationException : ConfigProviderException
    {
        public ConfigProviderSaveConfigurationException(string message) : base(message) { }
        protected ConfigProviderSaveConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A value the provider needs is missing (its name is the message).</summary>
    [Serializable]
    public class ConfigProviderNullableException : ConfigProviderException
    {
        public ConfigProviderNullableException(string message) : base(message) { }
        protected ConfigProviderNullableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The main server (the storage) cannot be detached.</summary>
    [Serializable]
    public class ConfigProviderRemovingMainServerException : ConfigProviderException
    {
        public ConfigProviderRemovingMainServerException(string message) : base(message) { }
        protected ConfigProviderRemovingMainServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A port out of range.</summary>
    [Serializable]
    public class ConfigProviderWrongPortException : ConfigProviderException
    {
        public ConfigProviderWrongPortException(string message) : base(message) { }
        protected ConfigProviderWrongPortException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The storage's port cannot change while other servers use it.</summary>
    [Serializable]
    public class ConfigProviderStoragePortException : ConfigProviderException
    {
        public ConfigProviderStoragePortException(string message) : base(message) { }
        protected ConfigProviderStoragePortException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The server to attach is already a server of the system.</summary>
    [Serializable]
    public class ConfigProviderCynobexExistException : ConfigProviderException
    {
        public ConfigProviderCynobexExistException(string message) : base(message) { }
        protected ConfigProviderCynobexExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
