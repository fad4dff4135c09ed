/*
 * Drives the final apply-settings step: it lists license errors and warnings for the edited
 * config, shows pending changes, and sends the config when the user confirms. The constructor
 * wires the license checker and the channel auto-binder so that each error or warning they raise
 * lands in the notifications table on the UI thread and bumps ErrorCount or WarningCount.
 * CheckErrorsAndWarnings refreshes these counts; when it finishes it sets ConfigurationIsOk and
 * requeries commands, which re-enables OK. Applying goes through ApplyCommonConfigLogic, followed
 * by a user notice or a switch to the client.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Config;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.MainMenu.SettingsChange;
using Configurator.SettingsValidator;
using Configurator.Utils;
using GUISDK;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabApplying
{
	[View(typeof(ApplyingConfigView))]
	internal class ApplyingConfigVm : ViewModelWithOkCancelOptions
	{
		public ApplyingConfigVm(CommonConfigCopyHolder commonConfigCopyHolder, UserGroup userGroup, IDisabledFeaturesInfo disabledFeaturesInfo, ConfiguratorServerInfo configuratorServerInfo, IUserInteractiveService userInteractiveService, IConfiguratorSwitch configuratorSwitch, IApplicationInfoProvider applicationInfoProvider, IAdvancedConfigProvider advancedConfigProvider, bool isFakeConnect) : base(Strings.Configurator.StagesControl.ApplySettingsPage)
		{
			// The validator's results reach the view only through this event, which copies each
			// one into the bindable property.
			this._canApplyValidator.ValidationStatusChanged += delegate(ValidationResult result)
			{
				this.CanApplyValidationResult = result;
			};
			this._configuratorServerInfo = configuratorServerInfo;
			this.WarningsAndErrorsTableVm = new WarningsAndErrorsTableVm();
			this.SettingsChangesTableVm = new SettingsChangesTableVm();
			this._commonConfigCopyHolder = commonConfigCopyHolder;
			this._userInteractiveService = userInteractiveService;
			this._configuratorSwitch = configuratorSwitch;
			this._applicationInfoProvider = applicationInfoProvider;
			this._advancedConfigProvider = advancedConfigProvider;
			this._isFakeConnect = isFakeConnect;
			// The copy holder must already hold a config, because this line and the next ones
			// dereference it.
			this.LastTimeConfigApplied = this.CommonConfig.LocalTimeInCurrentCulture;
			this._autoBinder = new LicChannelsToServersAutoBinder(this.CommonConfig);
			this._licErrorChecker = new LicenseErrorChecker(this.CommonConfig, userGroup, disabledFeaturesInfo, this._autoBinder);
			this.SubscribeOnErrorDetected();
			// The name is kept so Cancel can restore it, because editing ConfigName writes
			// straight into the shared config.
			this._initialConfigName = this.CommonConfig.Name;
			this.ConfigName = this.CommonConfig.Name;
		}

		public event Action<CommonConfig> ConfigUpdated;

		public event Action StartConfigUpdated;

		public CommonConfigEditorVm CommonConfigEditorVm { get; set; }

		public CommonConfig CommonConfig
		{
			get
			{
				return this._commonConfigCopyHolder.CommonConfig;
			}
		}

		public WarningsAndErrorsTableVm WarningsAndErrorsTableVm
		{
			get
			{
				return base.NotifyPropertyGet<WarningsAndErrorsTableVm>(() => this.WarningsAndErrorsTableVm);
			}
			private set
			{
				base.NotifyPropertySet<WarningsAndErrorsTableVm>(() => this.WarningsAndErrorsTableVm, value);
			}
		}

		public ValidationResult CanApplyValidationResult
		{
			get
			{
				return base.NotifyPropertyGet<ValidationResult>(() => this.CanApplyValidationResult);
			}
			private set
			{
				base.NotifyPropertySet<ValidationResult>(() => this.CanApplyValidationResult, value);
			}
		}

		public SettingsChangesTableVm SettingsChangesTableVm
		{
			get
			{
				return base.NotifyPropertyGet<SettingsChangesTableVm>(() => this.SettingsChangesTableVm);
			}
			private set
			{
				base.NotifyPropertySet<SettingsChangesTableVm>(() => this.SettingsChangesTableVm, value);
			}
		}

		public bool IsLoading
		{
			get
			{
				return base.NotifyPropertyGet<bool>(() => this.IsLoading);
			}
			private set
			{
				base.NotifyPropertySet<bool>(() => this.IsLoading, value);
			}
		}

		public bool ConfigurationIsOk
		{
			get
			{
				return base.NotifyPropertyGet<bool>(() => this.ConfigurationIsOk);
			}
			private set
			{
				base.NotifyPropertySet<bool>(() => this.ConfigurationIsOk, value);
				// Every change to the OK flag re-runs the can-apply validator on this view model,
				// and that validator looks only at ErrorCount.
				this._canApplyValidator.UpdateValidationObject(this);
			}
		}

		public string ConfigName
		{
			get
			{
				return base.NotifyPropertyGet<string>(() => this.ConfigName);
			}
			set
			{
				// After a cancel, further name edits are dropped so they cannot overwrite the name
				// that TryProcessCancel restored; an unchanged value is also ignored.
				if (this.ConfigName != value && !this._canceled)
				{
					this.CommonConfig.Name = value;
					base.NotifyPropertySet<string>(() => this.ConfigName, value);
				}
			}
		}

		public int ErrorCount
		{
			get
			{
				return base.NotifyPropertyGet<int>(() => this.ErrorCount);
			}
			private set
			{
				if (value >= 0)
				{
					base.NotifyPropertySet<int>(() => this.ErrorCount, value);
				}
			}
		}

		public int WarningCount
		{
			get
			{
				return base.NotifyPropertyGet<int>(() => this.WarningCount);
			}
			private set
			{
				if (value >= 0)
				{
					base.NotifyPropertySet<int>(() => this.WarningCount, value);
				}
			}
		}

		public string LastTimeConfigApplied
		{
			get
			{
				return base.NotifyPropertyGet<string>(() => this.LastTimeConfigApplied);
			}
			private set
			{
				base.NotifyPropertySet<string>(() => this.LastTimeConfigApplied, value);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			this.ConfigUpdated = null;
			this.StartConfigUpdated = null;
			this._commonConfigCopyHolder.Dispose();
		}

		public void CheckErrorsAndWarnings()
		{
			// The reset happens on the calling thread before the background run, so notifications
			// raised during the check start from an empty table and zero counts.
			this.WarningsAndErrorsTableVm.Clear();
			this.ErrorCount = 0;
			this.WarningCount = 0;
			Task.Run(delegate()
			{
				this.IsLoading = true;
				try
				{
					// Multicast groups are assigned first, then the license check runs and reports
					// through the handlers subscribed in the constructor; a failure is only
					// logged.
					MulticastHelper.SetChannelsMulticastGroups(this.CommonConfig);
					this._licErrorChecker.CheckErrorsAndWarnings();
				}
				catch (Exception exception)
				{
					Log.Error(exception, "CheckErrorsAndWarnings");
				}
				// Completion is marshalled to the UI thread, and requerying commands makes OK
				// re-evaluate CanProcessOk now that IsLoading and the counts are final.
				Invoking.InvokeIfRequired(delegate
				{
					this.CheckConfigurationIsOk();
					this.IsLoading = false;
					CommandManager.InvalidateRequerySuggested();
				});
			});
		}

		public void AddModification(ModificationInfo modificationInfo)
		{
			this.SettingsChangesTableVm.AddItemOfChange(modificationInfo);
		}

		public void RemoveModification(ModificationInfo modificationInfo)
		{
			this.SettingsChangesTableVm.RemoveItemOfChange(modificationInfo);
		}

		/// <summary>
		/// Only a ConfigProviderException from fetching the timed connection info counts as changed
		/// auth info; a successful fetch means unchanged, and any other exception surfaces from the
		/// await.
		/// </summary>
		public async Task<bool> IsAuthInfoChanged()
		{
			bool authInfoChanged = false;
			await Task.Run(delegate
			{
				try
				{
					this._advancedConfigProvider.GetTimedServersConnectionsInfo();
					authInfoChanged = false;
				}
				catch (ConfigProviderException)
				{
					authInfoChanged = true;
				}
			});
			return authInfoChanged;
		}

		protected override bool CanProcessOk(object o)
		{
			// OK is offered only when no check is running, no apply is in progress, there are no
			// errors and the connection is not fake.
			return !this.IsLoading && !this._isApplying && (this.ErrorCount == 0 && !this._isFakeConnect);
		}

		protected override async Task<bool> TryProcessOkAsync()
		{
			bool result;
			if (this.ErrorCount > 0)
			{
				result = false;
			}
			else
			{
				// The flag keeps CanProcessOk false for the whole apply; the revision number is
				// raised before the config is sent and stays raised even if the apply fails.
				this._isApplying = true;
				this.CommonConfig.RevNum++;
				ApplyCommonConfigLogic applyCommonConfigLogic = new ApplyCommonConfigLogic(this._configuratorServerInfo, this.CommonConfig, this._userInteractiveService, new WaitDialogWithoutAction());
				// The logic's ConfigUpdated is relayed through OnConfigUpdated to this view
				// model's own subscribers.
				applyCommonConfigLogic.ConfigUpdated += this.OnConfigUpdated;
				Action startConfigUpdated = this.StartConfigUpdated;
				if (startConfigUpdated != null)
				{
					startConfigUpdated();
				}
				bool configApplied = await applyCommonConfigLogic.StartApplyingAsync();
				if (configApplied)
				{
					await this.InformUserAboutConfigApplied();
				}
				// The timestamp, the flag reset and the usage log run whether or not the apply
				// succeeded; only a thrown exception skips them.
				this.LastTimeConfigApplied = this.CommonConfig.LocalTimeInCurrentCulture;
				this._isApplying = false;
				ConfiguratorUsageLogging.LogConfiguratorAction("ApplyConfig", Array.Empty<string>());
				result = configApplied;
			}
			return result;
		}

		protected override bool TryProcessCancel()
		{
			// Cancel puts back the name captured at construction, blocks later ConfigName writes,
			// and never refuses.
			this.CommonConfig.Name = this._initialConfigName;
			this._canceled = true;
			return true;
		}

		private void OnConfigUpdated(CommonConfig commonConfig)
		{
			Action<CommonConfig> configUpdated = this.ConfigUpdated;
			if (configUpdated != null)
			{
				configUpdated(commonConfig);
			}
		}

		private async Task InformUserAboutConfigApplied()
		{
			try
			{
				// In standalone mode, if the user agrees to close, the client is started and the
				// configurator closed before any auth check; if the user declines, no info message
				// is shown and only the auth check follows.
				if (this._applicationInfoProvider.IsRunFromStandaloneAndClientOrStandaloneLaunched())
				{
					if (this._userInteractiveService.CanCloseAfterConfigApplyingIsDone())
					{
						this._applicationInfoProvider.StartClient();
						this._configuratorSwitch.Close();
						return;
					}
				}
				else
				{
					this._userInteractiveService.ShowInfo(Localization.Strings.Configurator.ApplyCommonConfigForm.ApplyingConfigIsDone);
				}
				if (await this.IsAuthInfoChanged())
				{
					await this._configuratorSwitch.ReConnectAsync(this._configuratorServerInfo.Credentials, true);
				}
			}
			catch (Exception exception)
			{
				// Any failure here is only logged, so the caller still sees the apply as
				// successful.
				Log.Error(exception, "InformUserAboutConfigApplying");
			}
		}

		private void CheckConfigurationIsOk()
		{
			// True only with no errors and no warnings, so warnings alone clear this flag even
			// though they do not block OK.
			this.ConfigurationIsOk = (this.ErrorCount == 0 && this.WarningCount == 0);
		}

		private void SubscribeOnErrorDetected()
		{
			// Auto-binder errors arrive as plain text and are wrapped as error items, while the
			// checker hands over ready-made items for both errors and warnings.
			this._autoBinder.ErrorDetected += this.AddError;
			this._licErrorChecker.SubscribeOnError(new Action<NotificationItem>(this.AddNotification));
			this._licErrorChecker.SubscribeOnWarnings(new Action<NotificationItem>(this.AddNotification));
		}

		private void AddError(string errorText)
		{
			NotificationItem notificationItem = new NotificationItem(NotificationType.Error, NotificationInitiatorType.Configurator, errorText);
			this.AddNotification(notificationItem);
		}

		private void AddNotification(NotificationItem notificationItem)
		{
			// Handlers may fire on the background check thread, so table and counter updates are
			// marshalled to the UI thread.
			Invoking.InvokeIfRequired(delegate
			{
				this.WarningsAndErrorsTableVm.AddNotificationErrorsFirst(notificationItem);
				this.CountErrorsAndWarnings(notificationItem);
			});
		}

		private void CountErrorsAndWarnings(NotificationItem notificationItem)
		{
			// Any item that is not an Error is counted as a warning.
			if (notificationItem.NotificationType == NotificationType.Error)
			{
				this.ErrorCount++;
				return;
			}
			this.WarningCount++;
		}

		private readonly string _initialConfigName;

		private readonly ConfiguratorServerInfo _configuratorServerInfo;

		private readonly CommonConfigCopyHolder _commonConfigCopyHolder;

		private readonly IUserInteractiveService _userInteractiveService;

		private readonly IConfiguratorSwitch _configuratorSwitch;

		private readonly IApplicationInfoProvider _applicationInfoProvider;

		private readonly IAdvancedConfigProvider _advancedConfigProvider;

		private readonly LicChannelsToServersAutoBinder _autoBinder;

		private readonly LicenseErrorChecker _licErrorChecker;

		private readonly bool _isFakeConnect;

		private readonly CanApplyValidator _canApplyValidator = new CanApplyValidator();

		private bool _isApplying;

		private bool _canceled;
	}
}
