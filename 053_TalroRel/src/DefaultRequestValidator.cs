/*
 * Checks client requests against the authorizator and channel bindings, and reports each result as
 * a returned Exception rather than a thrown one. A null return means the request may proceed.
 * Live-video checks resolve the user, look up the channel config, and reject unknown channels or
 * groups whose bindings forbid real-time access. Archive, search and tracking checks use
 * IsArchiveForbidden instead. The plain archive check lets a super user through before any user
 * lookup. Methods wrapped in try/catch log a failure and return the caught exception as the
 * rejection.
 */
using System;
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.ClientServer; 
using Gardalor.RealTimeFrameProviding; 
using Localization;

namespace TalroRel
{
	internal class DefaultRequestValidator : IRequestValidator, IService
	{
		private readonly IAuthorizator _authorizator;
		private readonly IChannelsConfigReader _channelsConfigReader;

		public DefaultRequestValidator(IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader)
		{
			_authorizator = authorizator;
			_channelsConfigReader = channelsConfigReader;
		}

		public Exception ValidateProxyRequest(ServerRequest request, ClientData clientData)
		{
			// Proxy and live-stream requests share the real-time check, keyed by the request's
			// channel id.
			return ValidateProxyServerRealTimeRequest(request.AuthInfo, request.ChannelId, clientData);
		}

		public Exception ValidateChannelCommandRequest(AuthInfo authInfo, RawChannelCommand channelCommand, ClientData clientData)
		{
			User user = _authorizator.TryGetAuthenticatedUser(authInfo);

			if (user == null)
			{
				return new ServerNotAuthentificatedException(Strings.Common.MsgWrongAuthentificate);
			}

			// Only manual-recording and PTZ commands need a group right; every other command
			// passes for any authenticated user, and so does any command of a user without a group.
			if ((channelCommand is RawSwitchManualRecCommand && user.Group != null && !user.Group.CanManageRec) ||
				(channelCommand is RawPtzCommand && user.Group != null && !user.Group.CanPTZ))
			{
				return new ServerRequestErrorException(Strings.Common.MsgNotAuthorizated);
			}

			return null;
		}

		public Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, ClientData clientData)
		{
			return ValidateProxyServerRealTimeRequest(request.AuthInfo, request.ChannelId, clientData);
		}

		public Exception ValidateProxyServerRealTimeRequest(AuthInfo authInfo, Guid channelId, ClientData clientData)
		{
			User user = _authorizator.TryGetAuthenticatedUser(authInfo);

			if (user == null)
			{
				return new ServerNotAuthentificatedException(Strings.Common.MsgWrongAuthentificate);
			}

			ChannelFullConfig channelConfig = _channelsConfigReader.FindChannelConfig(channelId);

			// A channel with no config is refused as well as one whose bindings forbid the user's
			// group.
			if (channelConfig == null || channelConfig.Bindings.IsRealTimeForbidden(user.Group))
			{
				return new GardalorException(Strings.Common.MsgNotAuthorizated);
			}

			return null;
		}

		public Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, ClientData clientData)
		{
			return ValidateCommonArchiveRequest(request.AuthInfo, request.ChannelId, clientData);
		}

		public Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, ClientData clientData)
		{
			return ValidateCommonArchiveRequest(request.AuthInfo, request.ChannelId, clientData);
		}

		public Exception ValidateCommonArchiveRequest(ServerRequest request, ClientData clientData)
		{
			return ValidateCommonArchiveRequest(request.AuthInfo, request.ChannelId, clientData);
		}

		public Exception ValidateCommonArchiveRequest(AuthInfo authInfo, Guid channelId, ClientData clientData)
		{
			try
			{
				// A super user skips both the user lookup and the channel bindings.
				if (_authorizator.AuthenticateSuperUser(authInfo))
				{
					return null;
				}

				User user = _authorizator.TryGetAuthenticatedUser(authInfo);

				if (user == null)
				{
					return new ServerNotAuthentificatedException(Strings.Common.MsgWrongAuthentificate);
				}

				ChannelFullConfig channelConfig = _channelsConfigReader.FindChannelConfig(channelId);

				if (channelConfig == null || channelConfig.Bindings.IsArchiveForbidden(user.Group))
				{
					return new GardalorException(Strings.Common.MsgNotAuthorizated);
				}

				return null;
			}
			catch (Exception e)
			{
				Logger.LogError(e.ToString());
				return e;
			}
		}

		public Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, ClientData clientData)
		{
			try
			{
				User user = _authorizator.TryGetAuthenticatedUser(request.AuthInfo);

				// Every channel in the search must allow archive access; the first refusal rejects
				// the whole request, and an empty channel list is allowed.
				foreach (InteractiveSearchChannelParams channelParams in request.SearchParams.ChannelParams)
				{
					Guid channelId = channelParams.Channel;
					var channelConfig = _channelsConfigReader.FindChannelConfig(channelId);

					if (channelConfig == null || channelConfig.Bindings.IsArchiveForbidden(user.Group))
					{
						return new ServerAccessDeniedException(request.GetType().Name);
					}
				}
				return null;
			}
			catch (Exception e)
			{
				Logger.LogError(e.ToString());
				return e;
			}
		}

		public Exception ValidateConfigRequest(ServerRequest request, ClientData clientData)
		{
			User user = _authorizator.TryGetAuthenticatedUser(request.AuthInfo);
			// A user whose group has CanConfigure passes; otherwise the request must authenticate
			// as the super user.
			if (user != null && user.Group != null && user.Group.CanConfigure)
			{
				return null;
			}
			if (!_authorizator.AuthenticateSuperUser(request.AuthInfo))
			{
				return new ServerRequestErrorException(Strings.Common.MsgWrongAuthentificate);
			}
			// Configure request can also come from administrator who is also not a SuperUser.
			// We authenticate those requests differently.
			return null;
		}

		public Exception ValidateGroupTrackingStartRequest(CrossCameraTrackingStartRequest request,
			ClientData clientData)
		{
			try
			{
				User user = _authorizator.TryGetAuthenticatedUser(request.AuthInfo);
				// Only the starting channel of the tracking request is checked against archive
				// bindings.
				Guid channelId = request.Parameters.ChannelId;
				var channelConfig = _channelsConfigReader.FindChannelConfig(channelId);

				if (channelConfig == null || channelConfig.Bindings.IsArchiveForbidden(user.Group))
				{
					return new ServerAccessDeniedException(request.GetType().Name);
				}
				return null;
			}
			catch (Exception e)
			{
				Logger.LogError(e.ToString());
				return e;
			}
		}

		public Exception ValidateGroupTrackingProcessStepRequest(CrossCameraTrackingProcessStepRequest request,
			ClientData clientData)
		{
			try
			{
				User user = _authorizator.TryGetAuthenticatedUser(request.AuthInfo);

				// Each step applies the same per-channel archive check as an interactive search.
				foreach (InteractiveSearchChannelParams channelParams in request.SearchParams.ChannelParams)
				{
					Guid channelId = channelParams.Channel;
					var channelConfig = _channelsConfigReader.FindChannelConfig(channelId);

					if (channelConfig == null || channelConfig.Bindings.IsArchiveForbidden(user.Group))
					{
						return new ServerAccessDeniedException(request.GetType().Name);
					}
				}
				return null;
			}
			catch (Exception e)
			{
				Logger.LogError(e.ToString());
				return e;
			}
		}

		public bool CanReceiveSound(ServerRequest request, ClientData clientData)
		{
			try
			{
				User user = _authorizator.TryGetAuthenticatedUser(request.AuthInfo);

				// Credentials that do not resolve to a user still pass if they authenticate as the
				// super user.
				if (user == null)
				{
					return _authorizator.AuthenticateSuperUser(request.AuthInfo);
				}

				// A user without a group may receive sound.
				return user.Group == null || user.Group.CanReceiveSound;
			}
			catch (Exception e)
			{
				Logger.LogError(e.ToString());
				return false;
			}
		}

		public bool CanGetRtVideo(User user, Guid channelId, ClientData clientData)
		{
			UserGroup group = user.Group;
			// Returns the inverse of the binding's real-time prohibition for the user's group.
			return !_channelsConfigReader.FindChannelConfig(channelId).Bindings.IsRealTimeForbidden(group);
		}

		public bool CanGetArchiveVideo(UserGroup group, Guid channelId, ClientData clientData)
		{
			return !_channelsConfigReader.FindChannelConfig(channelId).Bindings.IsArchiveForbidden(group);
		}
	}
}
