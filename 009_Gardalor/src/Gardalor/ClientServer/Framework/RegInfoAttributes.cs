using System;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Registers a typed request processor (RequestProcessor&lt;TRequest&gt; and its kinds): the dispatcher routes
    /// each request object to the processor of its type and checks these flags before the processor runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RequestProcessorRegInfoAttribute : Attribute
    {
        public RequestProcessorRegInfoAttribute()
        {
            NeedAuth = true;
            NeedConfig = true;
            NeedLicense = true;
            NeedSameVersion = true;
        }

        /// <summary>The request's AuthInfo must name a known user (or the super user).</summary>
        public bool NeedAuth { get; set; }

        /// <summary>The server must have a configuration.</summary>
        public bool NeedConfig { get; set; }

        /// <summary>The server must hold a valid licence.</summary>
        public bool NeedLicense { get; set; }

        /// <summary>The client must run the same version as the server.</summary>
        public bool NeedSameVersion { get; set; }

        /// <summary>The processor also runs while the server is blocked or failed to start.</summary>
        public bool CanExecuteWhenIncorrectState { get; set; }
    }

    /// <summary>
    /// Registers a raw HTTP request processor (RequestProcessorBase) under the first segment of the URL path:
    /// RequestName "status" serves /status and /status/... .
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RawRequestProcessorRegInfoAttribute : Attribute
    {
        public RawRequestProcessorRegInfoAttribute()
        {
            NeedAuth = true;
        }

        public string RequestName { get; set; }

        /// <summary>The processor class; the dispatcher creates one per request.</summary>
        public Type RequestProcessorType { get; set; }

        /// <summary>The request must carry the credentials of a known user (HTTP Basic or login/password parameters).</summary>
        public bool NeedAuth { get; set; }

        /// <summary>The server must hold a valid licence.</summary>
        public bool NeedLicense { get; set; }
    }
}
