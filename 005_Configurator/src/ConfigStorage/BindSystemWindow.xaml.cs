/*
 * Dialog that binds another server's system to the currently connected one. The constructor fills
 * the server picker from auth history and the URLs of the configured servers. It also starts a 100
 * ms timer that keeps IsCorrectServerUrl in step with the typed address. The bind command checks
 * protocol version and product interoperability inside a wait dialog, then has the config provider
 * attach the server, handing over GetAttachedCredentials for the login to it; on success the
 * configurator restarts.
 */
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Gardalor.Util;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.WaitDialog;
using Gardalor.GUI.Authentication;
using Configurator.ConfigStorage;
using static Localization.Strings.Configurator.ConfigStorage;

namespace Configurator.ConfigStorage
{
	public partial class BindSystemWindow : IAuthenticator, IIssueDetector
	{
		public static readonly DependencyProperty TryBindSystemCommandProperty =
			DependencyProperty.Register("TryBindSystemCommand", typeof(ICommand), typeof(BindSystemWindow),
				new PropertyMetadata(null));

		public static readonly DependencyProperty CancelCommandProperty =
			DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(BindSystemWindow),
				new PropertyMetadata(null));

		public static readonly DependencyProperty IsCorrectServerUrlProperty =
			DependencyProperty.Register("IsCorrectServerUrl", typeof(bool), typeof(BindSystemWindow),
				new PropertyMetadata(false));

		private readonly AuthInfo _credentials;
		/// <summary>
		/// When set, even cancelling reports a needed restart and restarts the configurator.
		/// </summary>
		private readonly bool _needRestartAnyWay;

		public ICommand TryBindSystemCommand
		{
			get { return (ICommand)this.GetValue(TryBindSystemCommandProperty); }
			set { this.SetValue(TryBindSystemCommandProperty, value); }
		}
		public ICommand CancelCommand
		{
			get { return (ICommand)this.GetValue(CancelCommandProperty); }
			set { this.SetValue(CancelCommandProperty, value); }
		}
		public bool IsCorrectServerUrl
		{
			get { return (bool)this.GetValue(IsCorrectServerUrlProperty); }
			set { this.SetValue(IsCorrectServerUrlProperty, value); }
		}
		private readonly Timer _timerServerFinder = new Timer();
		private readonly AdvancedConfigProvider _connectedConfigProvider;
		/// <summary>
		/// Set when binding starts and read later by GetAttachedCredentials, so it must be assigned
		/// before the attach call.
		/// </summary>
		private string _attachedServerUrl;
		public event IssueIsDetectedEventHandler IssueHasBeenDetected;
		public event IssueIsDetectedEventHandler IssueHasBeenResolvedItself;

		public BindSystemWindow(AdvancedConfigProvider connectedConfigProvider, AuthInfo credentials, bool needRestartAnyWay)
		{
			this.InitializeComponent();
			this._connectedConfigProvider = connectedConfigProvider;
			this._credentials = credentials;
			this._needRestartAnyWay = needRestartAnyWay;
			var authHistoryController = new AuthHistoryController();
			authHistoryController.LoadServersHistory();
			var serverList = this._connectedConfigProvider.GetFullConfig().Servers.Select(secServer => secServer.GetServerUrl()).ToList();
			this.ServerInfoView.Initialize(authHistoryController, serverList);
			this.ServerInfoView.SetFirstAutoSearchElem();
			this.TryBindSystemCommand = new RelayCommand(this.TryBindSystem);
			this.CancelCommand = new RelayCommand(this.CloseWindow);
			this._timerServerFinder.Interval = 100;
			// System.Timers.Timer raises Elapsed off the UI thread, so the handler marshals its
			// work back; the timer is disposed when the window closes.
			this._timerServerFinder.Elapsed += this.CheckIsCorrectServerUrl;
			this._timerServerFinder.Start();
			this.Closed += (s, e) => this._timerServerFinder.Dispose();
		}

		private void CloseWindow(object o)
		{
			if (this._needRestartAnyWay)
			{
				GUIcommon.ShowInfo(this, NeedRestartConfByChangeIp);
				ConfiguratorMain.GetConfiguratorMain.TryRestart(this._credentials);
				// DialogResult true tells the caller the dialog ended in a restart; false is a
				// plain cancel.
				this.DialogResult = true;
				return;
			}
			this.DialogResult = false;
		}

		private void CheckIsCorrectServerUrl(object sender, ElapsedEventArgs elapsedEventArgs)
		{
			GUIcommon.BeginInvokeIfRequired(() =>
			{
				var serverUrl = this.ServerInfoView.ServerUrl;
				// True only when the text is non-empty and not rejected by the address check.
				this.IsCorrectServerUrl = !MyNetworkTools.CheckAddressIsNotCorrect(serverUrl) && !string.IsNullOrEmpty(serverUrl);
				this.ServerInfoView.SetFirstAutoSearchElem();
			});
		}

		private Gardalor.AuthInfo GetAttachedCredentials()
		{
			AuthInfo attachedCredentials = null;
			var authenticationService = AuthenticationServiceFactory.Create();
			// The scheme is stripped only for the prompt title; AuthParameters still gets the full
			// URL.
			var attachedServerName = this._attachedServerUrl.Replace("http://", string.Empty);
			var authParametrs = new AuthParameters(string.Format(AuthFor, attachedServerName), this._attachedServerUrl, false, false);
			bool successAuth = false;
			// Authentication runs through InvokeIfRequired with this window as both authenticator
			// and issue detector.
			GUIcommon.InvokeIfRequired(() =>
			{
				successAuth = authenticationService.Authenticate(this, this, authParametrs, ref attachedCredentials);
			});
			// A failed or cancelled login stops the attach by throwing.
			if (!successAuth)
				throw new MeaninglessException();
			return attachedCredentials.GetAuthInfo();
		}

		/// <summary>
		/// Always accepts, so credentials gathered by the authentication dialog get no further
		/// check here.
		/// </summary>
		public bool TryAuthorize(AuthInfo credentials)
		{
			return true;
		}

		private void TryBindSystem(object sender)
		{
			// Captured before the wait dialog starts, so the checks, the attach and the later
			// login all use one address even if the box changes.
			this._attachedServerUrl = this.ServerInfoView.ServerUrl;
			ConfiguratorStorageHelper.WaitDialogWithTryCatch(host =>
			{
				var infoRequest = (ServerInfoEx)ServerRequestWrapper.Send(new ServerInfoRequest(this._attachedServerUrl));
				// A null reply skips this check; only a differing configuration protocol version
				// stops the bind.
				if ((infoRequest != null) && 
					(infoRequest.ConfigurationProtocolVersion != ProgramVersionInfo.VersionInfo.ConfigurationProtocolVersion))
				{
					GUIcommon.ShowInfo(this, VersionsWrongConf);
					throw new MeaninglessException();
				}
				var request = new ServerInfoRequest(this._attachedServerUrl);
				string error;
				// A second request is wrapped to read the server's application and type ids for
				// the interoperability check, and the wrapper is disposed afterwards.
				using (var serverRequestWrapper = new ServerRequestWrapper(request))
				{
					ProgramVersionInfoHelper.EnsureInteroperable(ProgramVersionInfo.VersionInfo, serverRequestWrapper.ApplicationsId,
						serverRequestWrapper.TypesId, serverRequestWrapper.TypesId, ErrorWrongProductTypes, out error);
				}
				// Any error text other than an empty string is shown and stops the bind before
				// anything is attached.
				if (error != string.Empty)
				{
					GUIcommon.ShowInfo(this, error);
					throw new MeaninglessException();
				}
				this._connectedConfigProvider.AttachSystemToCurrentSystem(this._attachedServerUrl, this.GetAttachedCredentials);
				return null;
			},
			() =>
			{
				// Success callback: the configurator restarts with the current session
				// credentials.
				GUIcommon.ShowInfo(this, SuccessConfWillBeRestart);
				ConfiguratorMain.GetConfiguratorMain.TryRestart(this._credentials);
				this.DialogResult = true;
			}, this);
		}
	}
}
