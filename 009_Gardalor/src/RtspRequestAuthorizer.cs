/*
 * Decides whether an RTSP request URL may open a channel. The query is parsed into parameters and
 * the channel is resolved by number or id. Checks then run in a fixed order: the channel exists,
 * it is not disabled, the global authorization switch, the credentials, and the per-user channel
 * rights. Bad credentials raise RtspAuthorizationException to the caller, while every other
 * failure is logged and reported as false.
 */
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;

class RtspRequestAuthorizer
{
    public static bool TryAuthorize(string url, IChannelAccessController authProvider, AuthInfo authenticateContext, out RtspParams readParams)
    {
        // Stays null if parsing fails; otherwise it holds the parsed parameters even when access
        // is refused.
        readParams = null;
        try
        {
            var kvp = RtspQueryParser.ParseQuery(url);
            readParams = RtspParams.Parse(kvp, authenticateContext);

            var secObj = FindChannel(readParams, authProvider);
            if (secObj == null)
            {
                RtspLog.WriteInfo("Incorrect channelid.");
                return false;
            }

            if (secObj.IsDisabled)
            {
                RtspLog.WriteInfo("Channel is disabled.");
                return false;
            }

            // With authorization off, any existing enabled channel is accepted without checking
            // login or password.
            if (authProvider.IsAuthorizationDisabled) return true;

            var configUser = authProvider.TryGetAuthorizedUser(readParams.Login, readParams.Password);
            if (configUser == null)
            {
                RtspLog.WriteInfo("Incorrect login or password.");
                throw new RtspAuthorizationException("Incorrect login or password.");
            }

            if (authProvider.IsChannelForbidden(configUser, secObj.Id, readParams.IsArchiveMode))
            {
                RtspLog.WriteInfo("Forbidden selected channelid.");
                return false;
            }

            return true;
        }
        catch (RtspAuthorizationException)
        {
            throw;
        }
        catch (RtspParams.RtspParsingParamsException ex)
        {
            RtspLog.WriteExceptionInfo(ex, ex.Message);
        }
        catch (System.Exception ex)
        {
            RtspLog.WriteExceptionInfo(ex, "Parsing rtsp parameters");
        }
        return false;
    }

    public static IChannelDescription FindChannel(RtspParams readParams, IChannelAccessController rtspServerConfigsProvider)
    {
        // A channel number, when present, wins over the channel id.
        if (readParams.ChannelNum.HasValue) return rtspServerConfigsProvider.GetChannelByIndex(readParams.ChannelNum.Value);
        return rtspServerConfigsProvider.GetChannelById(readParams.ChannelId);
    }
}
