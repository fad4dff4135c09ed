/*
 * Polls the config server every five seconds on a System.Threading timer and raises
 * RevisionIdChanged when the revision id differs from the last one seen and the server's init time
 * has also changed since the previous poll. The constructor only creates the timer; polling begins
 * with StartCheck and pauses with StopCheck. _lastRevId and _lastServerInitTime carry state from
 * one poll to the next.
 */
using System;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.GUI;
using Configurator.Common;

namespace Configurator.ConfigStorage
{
	class ServerRevIdChecker : IDisposable
	{
		public event Action<RevIdChangedEventArgs> RevisionIdChanged;

		private readonly TimeSpan _checkPeriod = TimeSpan.FromSeconds(5);
		private Guid _lastRevId;
		private DateTime _lastServerInitTime;
		private readonly Timer _timer;
		private readonly string _serverUrl;
		private readonly AdvancedConfigProvider _configProvider;

		public ServerRevIdChecker(string serverUrl, Gardalor.AuthInfo authInfo, Guid currentRevId, DateTime lastServerInitTime)
		{
			_configProvider = new AdvancedConfigProvider(serverUrl, authInfo, 60000);
			// The timer is created with no due time, so Check never runs until StartCheck is
			// called.
			_timer = new Timer(Check);
			_serverUrl = serverUrl;
			_lastRevId = currentRevId;
			_lastServerInitTime = lastServerInitTime;
		}

		public void Dispose()
		{
			try
			{
				StopCheck();
				_timer.Dispose();
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Ошибка во время диспоза revid чекера");
			}
			// Drops every subscriber, so a callback that is already running has nobody left to
			// notify.
			RevisionIdChanged = null;
		}

		public void StartCheck()
		{
			_timer.Change(_checkPeriod, _checkPeriod);
		}

		public void StopCheck()
		{
			// -1 is Timeout.Infinite, which disables the timer without disposing it.
			_timer.Change(-1, -1);
		}

		private void Check(object state)
		{
			Guid revId = _lastRevId;
			var lastServertInitTime = _lastServerInitTime;
			// If either request throws, the previous values are kept, so a failed poll counts as
			// no change.
			try
			{
				revId = _configProvider.GetFullConfig().RevId;
				var serverInfo = (ServerInfo)new ServerInfoRequest(_serverUrl).Process();
				if (serverInfo != null)
				{
					lastServertInitTime = serverInfo.ServerInitTime;
				}
			}
			catch (Exception)
			{
			}
			var isServerRestarted = _lastServerInitTime != lastServertInitTime;
			_lastServerInitTime = lastServertInitTime;
			if (revId == _lastRevId)
			{
				return;
			}
			// The new revision id is stored even when no event is raised, so a change that comes
			// without a restart is never reported later.
			var eventArgs = new RevIdChangedEventArgs(_lastRevId, revId);
			_lastRevId = revId;
			if (isServerRestarted)
			{
				// Raised through InvokeIfRequired because Check runs on a timer thread.
				GUIcommon.InvokeIfRequired(() => RevisionIdChanged?.Invoke(eventArgs));
			}
		}
	}

	class RevIdChangedEventArgs
	{
		public Guid LastRevId { get; }
		public Guid NewRevId { get; }
		public RevIdChangedEventArgs(Guid lastRevId, Guid newRevId)
		{
			LastRevId = lastRevId;
			NewRevId = newRevId;
		}
	}
}
