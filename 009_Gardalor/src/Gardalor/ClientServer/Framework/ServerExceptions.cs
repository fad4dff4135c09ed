using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    // The refusals that a server sends back in place of an answer; the client rethrows them.

    /// <summary>The server holds no valid licence for the request.</summary>
    [Serializable]
    public class ServerLicenseException : GardalorException
    {
        public ServerLicenseException(string message) : base(message) { }

        protected ServerLicenseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The server has no configuration yet.</summary>
    [Serializable]
    public class ServerNotConfiguredException : GardalorException
    {
        public ServerNotConfiguredException(string message) : base(message) { }

        protected ServerNotConfiguredException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The login or the password is wrong.</summary>
    [Serializable]
    public class ServerNotAuthentificatedException : GardalorException
    {
        public ServerNotAuthentificatedException(string message) : base(message) { }

        protected ServerNotAuthentificatedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The user may not do what the request asks.</summary>
    [Serializable]
    public class ServerAccessDeniedException : GardalorException
    {
        public ServerAccessDeniedException(string message) : base(message) { }

        protected ServerAccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The server cannot serve the request now (its state, the client's version).</summary>
    [Serializable]
    public class ServerRequestErrorException : GardalorException
    {
        public ServerRequestErrorException(string message) : base(message) { }

        protected ServerRequestErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The server's configuration is not correct for the request.</summary>
    [Serializable]
    public class ServerIncorrectConfigException : GardalorException
    {
        public ServerIncorrectConfigException(string message) : base(message) { }

        protected ServerIncorrectConfigException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The server refuses the request because its archive's files are damaged.</summary>
    [Serializable]
    public class ServerArchiveFilesCorrupted : GardalorException
    {
        public ServerArchiveFilesCorrupted(string message) : base(message) { }

        protected ServerArchiveFilesCorrupted(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
