/*
 * Turns RTSP request parameters, already split into a name-to-value dictionary, into one immutable
 * settings object for live or archive playback. Parse starts from the defaults set in the private
 * constructor. It applies the live-mode keys and then the archive-mode keys, each helper writing
 * straight into the shared instance. Only keys that are present change anything. Any key whose
 * value fails validation throws, and Parse wraps that in its own exception type. When the
 * parameters carry no login, the credentials come from the connection's AuthInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.Config;

internal class RtspParams
{
    [Serializable]
    public class RtspParsingParamsException : Exception
    {
        public RtspParsingParamsException()
        {
        }

        public RtspParsingParamsException(string message)
            : base(message)
        {
        }

        public RtspParsingParamsException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected RtspParsingParamsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    private const string ParamParseError = "Failed to parse parameter: {0}";

    public string Login { get; private set; }

    public string Password { get; private set; }

    public Guid ChannelId { get; private set; }

    public int? ChannelNum { get; private set; }

    public bool IsSoundOn { get; private set; }

    public StreamTypes StreamType { get; private set; }

    public bool IsArchiveMode { get; private set; }

    public DateTime? StartTime { get; private set; }

    public double Speed { get; private set; }

    public bool IsForward { get; private set; }

    /// <summary>
    /// Defaults used when a key is absent: empty password, Main stream, normal speed of 1, forward
    /// playback.
    /// </summary>
    private RtspParams()
    {
        Password = string.Empty;
        StreamType = StreamTypes.Main;
        Speed = 1;
        IsForward = true;
    }

    /// <summary>
    /// Callers only ever get a fully parsed instance or an exception. Both the per-key
    /// RtspParsingParamsException and any other failure, such as a null dictionary, come out
    /// wrapped as the inner exception of a new RtspParsingParamsException.
    /// </summary>
    public static RtspParams Parse(Dictionary<string, string> values, AuthInfo authInfo)
    {
        RtspParams result = new RtspParams();
        try
        {
            ParseLiveModeParameters(values, result);
            ParseArchiveModeParameters(values, result);
            // The AuthInfo credentials are used only when no non-empty login came in the
            // parameters. That password is passed through MD5Helper.MD5Hash, while a password
            // given in the parameters is stored as given.
            if (string.IsNullOrEmpty(result.Login) && authInfo != null)
            {
                result.Login = authInfo.UserName;
                result.Password = MD5Helper.MD5Hash(authInfo.Password);
            }
        }
        catch (Exception ex)
        {
            throw new RtspParsingParamsException("Неизвестная ошибка при парсинге параметров.", ex);
        }

        return result;
    }

    private static void ParseLiveModeParameters(Dictionary<string, string> values, RtspParams instance)
    {
        string value;
        if (values.TryGetValue("login", out value))
        {
            instance.Login = value;
        }

        if (values.TryGetValue("password", out value))
        {
            instance.Password = value;
        }

        if (values.TryGetValue("channelid", out value))
        {
            Guid channelId;
            // A well-formed but all-zero GUID is rejected along with unparsable text.
            if (!Guid.TryParse(value, out channelId) || channelId == Guid.Empty)
            {
                throw new RtspParsingParamsException(string.Format(ParamParseError, "channelid"));
            }

            instance.ChannelId = channelId;
        }

        if (values.TryGetValue("channelnum", out value))
        {
            int channelNum;
            // Zero is accepted and negative numbers are rejected; the property stays null when the
            // key is absent.
            if (!int.TryParse(value, out channelNum) || channelNum < 0)
            {
                throw new RtspParsingParamsException(string.Format(ParamParseError, "channelnum"));
            }

            instance.ChannelNum = channelNum;
        }

        if (values.TryGetValue("sound", out value))
        {
            // Sound is on only for "on" in any letter case; any other value, including an empty
            // one, turns it off.
            instance.IsSoundOn = string.Compare(value, "on", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        // Only "alternative" in any case switches the stream; any other value leaves the Main
        // default rather than throwing.
        if (values.TryGetValue("streamtype", out value) && string.Compare(value, "alternative", StringComparison.InvariantCultureIgnoreCase) == 0)
        {
            instance.StreamType = StreamTypes.Alternative;
        }
    }

    private static void ParseArchiveModeParameters(IDictionary<string, string> values, RtspParams instance)
    {
        string value;
        if (values.TryGetValue("mode", out value))
        {
            // A "mode" value other than "archive" sets live mode explicitly.
            instance.IsArchiveMode = string.Compare(value, "archive", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        if (values.TryGetValue("speed", out value))
        {
            double speed;
            try
            {
                // The fixed en-US culture means a dot is the decimal separator whatever the
                // server's locale; "1,5" would not parse as one and a half.
                speed = double.Parse(value, CultureInfo.GetCultureInfo("en-US"));
            }
            catch
            {
                throw new RtspParsingParamsException(string.Format(ParamParseError, "speed"));
            }

            instance.Speed = speed;
            // Out-of-range speeds are clamped rather than rejected: "50" becomes 20.0 and "0.01"
            // becomes 0.1.
            if (instance.Speed > 20.0)
            {
                instance.Speed = 20.0;
            }
            else if (instance.Speed < 0.1)
            {
                instance.Speed = 0.1;
            }
        }

        if (values.TryGetValue("starttime", out value))
        {
            DateTime startTime;
            // Milliseconds are optional, so both "01.02.2020 9:05:00.250" and "01.02.2020 9:05:00"
            // parse. The value is taken as UTC and the result keeps UTC kind.
            if (!DateTime.TryParseExact(value, "dd.MM.yyyy H:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out startTime) && !DateTime.TryParseExact(value, "dd.MM.yyyy H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out startTime))
            {
                throw new RtspParsingParamsException(string.Format(ParamParseError, "starttime"));
            }

            instance.StartTime = startTime;
        }

        if (values.TryGetValue("isforward", out value))
        {
            bool isForward;
            // bool.TryParse accepts only "true" or "false" in any letter case, so "1" or "yes"
            // throws.
            if (!bool.TryParse(value, out isForward))
            {
                throw new RtspParsingParamsException(string.Format(ParamParseError, "isforward"));
            }

            instance.IsForward = isForward;
        }
    }
}
