using System;
using System.Globalization;
using System.Net;
using Gardalor.Archiving;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// A raw HTTP processor about one channel of an authenticated user: the channel comes in the query
    /// (channelid), times as UTC in "dd.MM.yyyy H:mm:ss", "yyyy-MM-dd-HH-mm-ss-fff" or ISO 8601.
    /// </summary>
    public abstract class AuthorizedRequestProcessor : RequestProcessorBase
    {
        protected static readonly IMcLogger Log = Logger.CreateLogger("AuthorizedRequests");

        private static readonly string[] TimeFormats = { "dd.MM.yyyy H:mm:ss", "dd.MM.yyyy H:mm:ss.fff", "yyyy-MM-dd-HH-mm-ss-fff", "o", "s" };

        private readonly RequestValidator _requestValidator;
        private readonly IAuthorizator _authorizator;
        private readonly IChannelsConfigReader _channelsConfigReader;

        protected AuthorizedRequestProcessor(RequestValidator requestValidator, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader)
        {
            _requestValidator = requestValidator;
            _authorizator = authorizator;
            _channelsConfigReader = channelsConfigReader;
        }

        /// <summary>The channel of the query; Guid.Empty when the query names none.</summary>
        protected Guid ChannelId
        {
            get
            {
                string channelIdText;
                Guid id;
                return GetRequestParameters().TryGetValue("channelid", out channelIdText) && Guid.TryParse(channelIdText, out id) ? id : Guid.Empty;
            }
        }

        /// <summary>The channel of the query in the configuration, or null.</summary>
        protected SecChannel SecChannel
        {
            get
            {
                var channel = _channelsConfigReader.FindChannelConfig(ChannelId);
                return channel == null ? null : channel.ChDef;
            }
        }

        protected User User
        {
            get { return CurrentUser; }
        }

        /// <summary>Checks the user and, when the query names a channel, the user's right to its archive; else answers the error.</summary>
        protected bool ValidateBaseParams()
        {
            try
            {
                ValidateRequest();
                if (ChannelId != Guid.Empty)
                    CheckAccess();
                return true;
            }
            catch (GardalorException e)
            {
                SendErrorMessageResponse(e is ServerAccessDeniedException ? HttpStatusCode.Forbidden
                    : e is ServerNotAuthentificatedException ? HttpStatusCode.Unauthorized : HttpStatusCode.BadRequest, e.Message);
                return false;
            }
        }

        /// <summary>Throws (ServerNotAuthentificatedException, ServerRequestErrorException) when no user is logged in or the query names no channel of the configuration.</summary>
        protected void ValidateRequest()
        {
            if (CurrentUser == null)
                throw new ServerNotAuthentificatedException("Wrong login or password");
            if (ChannelId == Guid.Empty || SecChannel == null)
                throw new ServerRequestErrorException("Parameter \"channelid\" does not name a channel");
        }

        /// <summary>Throws ServerAccessDeniedException when the user may not see the channel's archive.</summary>
        protected void CheckAccess()
        {
            Exception refusal = _requestValidator.ValidateCommonArchiveRequest(new ChannelQuery(ChannelId, CurrentUser.GetAuthInfo()), null);
            if (refusal != null)
                throw refusal as GardalorException ?? new ServerAccessDeniedException(refusal.Message);
        }

        /// <summary>Reads a time of the query; else answers why with TrySetResult.</summary>
        protected bool TryGetDateTimeFromRequest(string parameterName, out DateTime value)
        {
            string error;
            if (TryParseTime(parameterName, out value, out error))
                return true;
            TrySetResult(error);
            return false;
        }

        /// <summary>Reads a time of the query; else answers 400 with why.</summary>
        protected bool TryReadTimeAttributeDateTimeFromQuery(string parameterName, out DateTime value)
        {
            string error;
            if (TryParseTime(parameterName, out value, out error))
                return true;
            SendErrorMessageResponse(HttpStatusCode.BadRequest, error);
            return false;
        }

        /// <summary>A value of the query converted to the default's type; the default when it is missing or unreadable.</summary>
        protected T ReadOptionalAttributeFromQuery<T>(string parameterName, T defaultValue)
        {
            string parameterText;
            if (!GetRequestParameters().TryGetValue(parameterName, out parameterText) || parameterText == null)
                return defaultValue;
            try
            {
                return (T)Convert.ChangeType(parameterText, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        protected void SendErrorMessageResponse(HttpStatusCode code, string message)
        {
            TrySetResult(code, message);
        }

        /// <summary>Tells the client the server's time zone (its id and its offset from UTC in minutes).</summary>
        protected void SetStandardTimeWindowsHeaders()
        {
            GetResponse().AddHeader("X-Server-TimeZone", TimeZoneInfo.Local.Id);
            GetResponse().AddHeader("X-Server-UtcOffset", ((int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes).ToString(CultureInfo.InvariantCulture));
        }

        private bool TryParseTime(string parameterName, out DateTime value, out string error)
        {
            value = DateTime.MinValue;
            error = null;
            string parameterText;
            if (!GetRequestParameters().TryGetValue(parameterName, out parameterText) || string.IsNullOrEmpty(parameterText))
            {
                error = "Parameter \"" + parameterName + "\" is required";
                return false;
            }
            if (DateTime.TryParseExact(parameterText, TimeFormats, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value))
                return true;
            error = "Parameter \"" + parameterName + "\" is not a time";
            return false;
        }

        private class ChannelQuery : ServerRequest
        {
            public ChannelQuery(Guid channelId, AuthInfo authInfo) : base(null, channelId, authInfo) { }
        }
    }

    /// <summary>Hands out the reader of the server's archive events (the server's archive sets it at start).</summary>
    public class ArchiveEventsReaderFactory : IService
    {
        private readonly IArchiveEventsReader _reader;

        public ArchiveEventsReaderFactory(IArchiveEventsReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            _reader = reader;
        }

        public IArchiveEventsReader GetArchiveEventsReader()
        {
            return _reader;
        }
    }
}
