using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.GUI;
using Gardalor.GUI.Demo;
using Gardalor.Infrastructure;
using Gardalor.Util;

namespace DordeTec
{
	/// <summary>
	/// Обновляет информацию об отдельном сервере.
	/// </summary>
	public class StandaloneInfoUpdater : IStandaloneInfoGetter
	{
        private readonly IServerInfoGetter _serverInfoGetter;
		private readonly IServerTimer _updateTimer;
		private IStandaloneInfo _info;

		/// <summary>
		/// Создает экземпляр обновлятелля информации об отдельном сервере.
		/// </summary>
        public StandaloneInfoUpdater(IServerTimerFactory serverTimerFactory, IServerInfoGetter serverInfoGetter)
		{
			if (serverTimerFactory == null)
			{
				throw new ArgumentNullException("serverTimerFactory");
			}
            if (serverInfoGetter == null)
            {
                throw new ArgumentNullException("serverInfoGetter");
            }
            _serverInfoGetter = serverInfoGetter;
			// The empty placeholder means GetStandaloneInfo never returns null before the first
			// tick.
			_info = new StandaloneInfoEmpty();
			// Ticks every 1 s and locks on DemoPresenter.SyncObject, so status updates do not run
			// at the same time as demo presentation.
			_updateTimer = serverTimerFactory.CreateTimer(TimeSpan.FromSeconds(1), SDKCommon.DefaultPluginDispatcherPriority, UpdateStatusTick, DemoPresenter.SyncObject);
		}

		#region Implementation of IStandaloneInfoGetter

		/// <summary>
		/// Возвращает информацию об отдельном сервере.
		/// </summary>
		/// <returns></returns>
		public IStandaloneInfo GetStandaloneInfo()
		{
			return _info;
		}

		/// <summary>
		/// Событие на изменение состояния отдельного сервера.
		/// </summary>
		public event StandaloneInfoChangedHandler StandaloneInfoChanged;

		/// <summary>
		/// Останавливает обновление информации об отдельном сервере.
		/// </summary>
		public void StopUpdate()
		{
			_updateTimer.StopAndClear();
		}

		/// <summary>
		/// Запускает обновление информации об отдельном сервере.
		/// </summary>
		public void StartUpdate()
		{
			_updateTimer.Start();
		}

		#endregion

		private void UpdateStatusTick(object sender, EventArgs e)
		{
			try
			{
				// Skips the tick until the video client exists, so the empty placeholder stays in
				// place until then.
				if (VideoClient.Instance == null)
				{
					return;
				}
                var serverInfo = _serverInfoGetter.GetServerInfo();
				// A fresh snapshot replaces _info on each tick; readers get either the old object
				// or the new one whole.
				_info = new StandaloneInfo(serverInfo);

				// Subscribers are called on the UI thread and receive the snapshot taken in this
				// tick.
				GUIcommon.BeginInvokeIfRequired(() =>
				{
					if (StandaloneInfoChanged != null) StandaloneInfoChanged(_info);
				});
			}
			catch (Exception ex)
			{
				Logger.Static.LogException(ex, "asopkoskqwoskqo");
			}
		}
	}
}
