/*
 * Holds one row of the bot users table: a name, one or more email addresses in a single text,
 * tokens, the backing BotUser and a fixed messenger list. Rows are created blank, copied from
 * another row, or loaded from a config BotUser. Every change to EmailOrEmails re-runs validation.
 * The validator reports its status back through an event, which sets EmailsValidationResult and
 * then calls EmailValidationResultChanged. Splitting the email text is left to the EmailSplitter.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabPermissions.BotService
{
	internal class BotUserItem:BaseViewModel
	{
		public BotUserItem(SettingsValidator.IBotUsersEmailsValidator botUsersEmailsValidator)
		{
			// The splitter and validator are created first because the EmailOrEmails setter below
			// calls ValidateEmails, which uses both.
			_emailSplitter = new Validators.EmailSplitter();
			// A blank row passes false as the validator's last argument; the copy and config
			// constructors pass true.
			_botUserEmailObjectValidator = new Validators.BotUserEmailObjectValidator(botUsersEmailsValidator, _emailSplitter, false);
			_botUserEmailObjectValidator.ValidationStatusChanged += BotUserEmailObjectValidatorOnValidationStatusChanged; ;
			Name = String.Empty;
			EmailOrEmails = String.Empty;
			IsHeader = false;
			InitializeMessengersList();
			ContextMenuItems = new ObservableCollection<ContextMenuItem>();
		}
	
		public BotUserItem(SettingsValidator.IBotUsersEmailsValidator botUsersEmailsValidator, BotUserItem copyItem)
		{
			_emailSplitter = new Validators.EmailSplitter();
			_botUserEmailObjectValidator = new Validators.BotUserEmailObjectValidator(botUsersEmailsValidator, _emailSplitter, true);
			_botUserEmailObjectValidator.ValidationStatusChanged += BotUserEmailObjectValidatorOnValidationStatusChanged; ;
			EmailOrEmails = copyItem.EmailOrEmails;
			Name = copyItem.Name;
			GroupToken = copyItem.GroupToken;
			Token = copyItem.Token;
			BotUser = copyItem.BotUser;
			// The list must exist before the loop, which looks up each copied type with First; a
			// type outside the three built entries makes First throw.
			InitializeMessengersList();
			foreach (var messengerItem in copyItem.Messengerlist)
			{
				// Only two states survive the copy: an active messenger becomes Used, and any
				// other becomes NotAvailable.
				Messengerlist.First(mi => mi.MessengerType == messengerItem.MessengerType).State =
					messengerItem.IsActive
						? Gardalor.Config.MessengerState.Used
						: Gardalor.Config.MessengerState.NotAvailable;
			}
		}

		public BotUserItem(SettingsValidator.IBotUsersEmailsValidator botUsersEmailsValidator, Gardalor.Config.BotUser botUser)
		{
			_emailSplitter = new Validators.EmailSplitter();
			_botUserEmailObjectValidator = new Validators.BotUserEmailObjectValidator(botUsersEmailsValidator, _emailSplitter, true);
			_botUserEmailObjectValidator.ValidationStatusChanged += BotUserEmailObjectValidatorOnValidationStatusChanged; ;
			Name = botUser.Name;
			EmailOrEmails = botUser.Email;
			Token = botUser.Token;
			GroupToken = botUser.GroupToken;
			BotUser = botUser;
			InitializeMessengersList();
			foreach (Gardalor.Config.MessengerItem messengerItem in botUser.Messengers)
			{
				ContextMenuItems = new ObservableCollection<ContextMenuItem>();
				// Here the config state is copied as is, with no mapping.
				Messengerlist.First(mi => mi.MessengerType == messengerItem.MessengerType).State = messengerItem.State;
			}
		}
	
		public Gardalor.Config.BotUser BotUser { get; set; }	

		public string Name
		{
			get { return NotifyPropertyGet(() => Name); }
			set { NotifyPropertySet(() => Name, value); }
		}

		public string EmailOrEmails
		{
			get { return NotifyPropertyGet(() => EmailOrEmails); }
			set
			{
				NotifyPropertySet(() => EmailOrEmails, value);
				ValidateEmails();
			}
		}

		/// <summary>
		/// Set from the validator's status event; the callback runs after the value is stored.
		/// </summary>
		public ValidationResult EmailsValidationResult
		{
			get { return NotifyPropertyGet(() => EmailsValidationResult); }
			set
			{
				NotifyPropertySet(() => EmailsValidationResult, value);
				EmailValidationResultChanged?.Invoke();
			}
		}

		public bool ContainsSeveralEmails
		{
			get { return NotifyPropertyGet(() => ContainsSeveralEmails); }
			set { NotifyPropertySet(() => ContainsSeveralEmails, value); }
		}

		public bool IsEmailEmpty
		{
			get { return NotifyPropertyGet(() => IsEmailEmpty); }
			set { NotifyPropertySet(() => IsEmailEmpty, value); }
		}

		private void BotUserEmailObjectValidatorOnValidationStatusChanged(ValidationResult validationResult)
		{
			EmailsValidationResult = validationResult;
		}

		public bool IsHeader
		{
			get { return NotifyPropertyGet(() => IsHeader); }
			set { NotifyPropertySet(() => IsHeader, value); }
		}

		public Guid GroupToken
		{
			get { return NotifyPropertyGet(() => GroupToken); }
			set { NotifyPropertySet(() => GroupToken, value); }
		}

		public Guid Token
		{
			get { return NotifyPropertyGet(() => Token); }
			set { NotifyPropertySet(() => Token, value); }
		}

		public ObservableRangeCollection<UsersTableItem> Messengerlist { get; set; }

		public ObservableCollection<ContextMenuItem> ContextMenuItems { get; set; }

		/// <summary>
		/// Invoked with ?., so a row with no subscriber simply skips the notice.
		/// </summary>
		public Action EmailValidationResultChanged;

		private readonly Validators.BotUserEmailObjectValidator _botUserEmailObjectValidator;
		private readonly Validators.ITextSplitter _emailSplitter;

		/// <summary>
		/// Returns an empty array for null or empty text; otherwise the splitter decides how many
		/// addresses there are.
		/// </summary>
		public string[] GetEmails()
		{
			var result = new string[0];
			if (String.IsNullOrEmpty(EmailOrEmails))
			{
				return result;
			}
			return _emailSplitter.SplitText(EmailOrEmails);
		}

		/// <summary>
		/// Replaces Messengerlist with new Telegram, VK and Email entries in that order, each
		/// NotAvailable until a constructor overwrites the state.
		/// </summary>
		private void InitializeMessengersList()
		{
			Messengerlist = new ObservableRangeCollection<UsersTableItem>();
			var telegram = new UsersTableItem()
			{
				MessengerType = Gardalor.MessengerBotIntegration.DataTransferObject.MessengersChannelType.TelegramBot,
				State = Gardalor.Config.MessengerState.NotAvailable
			};
			Messengerlist.Add(telegram);
			var vk = new UsersTableItem()
			{
				MessengerType = Gardalor.MessengerBotIntegration.DataTransferObject.MessengersChannelType.VKBot,
				State = Gardalor.Config.MessengerState.NotAvailable
			};
			Messengerlist.Add(vk);
			var email = new UsersTableItem()
			{
				MessengerType = Gardalor.MessengerBotIntegration.DataTransferObject.MessengersChannelType.EmailBot,
				State = Gardalor.Config.MessengerState.NotAvailable
			};
			Messengerlist.Add(email);
		}

		/// <summary>
		/// The validator always gets the new text, even when it is empty. Only non-empty text sets
		/// ContainsSeveralEmails, so empty text leaves its earlier value in place.
		/// </summary>
		private void ValidateEmails()
		{
			_botUserEmailObjectValidator.UpdateValidationObject(EmailOrEmails);
			if (String.IsNullOrEmpty(EmailOrEmails))
			{
				IsEmailEmpty = true;
			}
			else
			{
				IsEmailEmpty = false;
				var splitResult = _emailSplitter.SplitText(EmailOrEmails);
				// For example, text the splitter turns into two addresses gives true, and a single
				// address gives false.
				ContainsSeveralEmails = splitResult.Length > 1;
			}
		}
	}
}
