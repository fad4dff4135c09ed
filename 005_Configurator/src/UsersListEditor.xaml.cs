/*
 * Edits the users of a CommonConfig. Reinitialize copies the config's users into an observable
 * list bound to the list box, and the add, delete and reorder handlers then change both the config
 * and that list so their order stays the same. New users get a numbered default name and the
 * config's first group, and Active Directory users come from a modal selection dialog. Password
 * boxes hold a six-space filler that means "no change". A separate behavior unchecks a bound
 * CheckBox when a chosen routed event reaches its element.
 */
namespace Configurator
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows.Controls;
	using System.Windows.Interactivity;
	using System.Windows;

	using Gardalor.Config;
	using Gardalor.GUI;

	using Localization.Strings.Configurator;
	using Configurator.ActiveDirectory;
	using GUISDK.Helpers;
	using User = Gardalor.Config.User;
	using Strings = Localization.Strings.Configurator;

	/// <summary>
	/// Контрол для редактирования пользователей, групп и прав доступа.
	/// </summary>
	public partial class UsersListEditor
	{
		/// <summary>
		/// This is a separate collection built from the config's users, not the config's own list,
		/// so every change is applied to both.
		/// </summary>
		ObservableCollection<User> _users;
		ObservableCollection<UserGroup> _userGroups;
		CommonConfig _commonConfig;

		/// <summary>
		/// Конструктор.
		/// </summary>
		public UsersListEditor()
		{
			this.InitializeComponent();
			// The group label and selector are shown only in the full or client version.
			if (!ConfiguratorMain.IsFullVersion && !ConfiguratorMain.IsClientVersion)
			{
				this.LbUserGroup.Visibility = this.CbUserGroup.Visibility = Visibility.Collapsed;
			}

			// The Active Directory button stays visible only when the server's edition supports AD
			// authentication.
			var edition = ConfiguratorMain.GetConfiguratorMain.ConfiguratorServerInfo.CallevelGorizontEdition;
			if (!LtvGorizontEditionCapabilities.IsSupportAdAuthenticate(edition))
			{
				this.AddAdUserButton.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Перезаполнить список объектов.
		/// </summary>
		public void Reinitialize(ObservableCollection<UserGroup> userGroups, CommonConfig commonConfig)
		{
			_commonConfig = commonConfig;
			_users = new ObservableCollection<User>(_commonConfig.Users);
			_userGroups = userGroups;

			UsersListBox.ItemsSource = _users;
			CbUserGroup.ItemsSource = _userGroups;
			// The first user is selected only when there is one, so an empty config leaves nothing
			// selected.
			if (UsersListBox.Items.Count > 0)
			{
				UsersListBox.SelectedIndex = 0;
			}
		}

		#region Обработчки событий в GUI

		void bAddUser_Click(object sender, RoutedEventArgs e)
		{
			User newUser = new User();
			// Numbering starts one past the current count and rises until the config has no user
			// with that name. For example, with 3 users the first candidate ends in 4, and if that
			// name is taken, the next ends in 5.
			int i = _users.Count;
			String userName;
			do
			{
				i++;
				userName = String.Format("{0} {1}", Strings.PermissionsEditor.NewUserDefaultName, i);
			} while (_commonConfig.UserExists(userName));

			newUser.Name = userName;
			AddNewUser(newUser);
		}

		private void AddNewUser(User user)
		{
			// This is the config's first group, or null when it has none.
			user.Group = _commonConfig.UserGroups.FirstOrDefault();
			try
			{
				// The config is changed first. If this throws, the error is logged and shown, and
				// the user is not added to the displayed list, which keeps the two in step.
				_commonConfig.AddUser(user);
			}
			catch (Exception ex)
			{
				CommonConfig.CommonConfigLogger.LogDebugException(ex, "Ошибка при создании пользователя");
				GUIcommon.ShowInfo(this, Strings.PermissionsEditor.UserCreatingError);
				return;
			}

			this._users.Add(user);
			UsersListBox.SelectedItem = user;
		}

		/// <summary>
		/// Добавляет пользователя из Active Directory.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие.</param>
		/// <param name="e">Аргументы события.</param>
		private void AddActiveDirectoryUser_OnClick(object sender, RoutedEventArgs e)
		{
			this.AddActiveDirecroryObject();
		}		

		private void AddActiveDirecroryObject()
		{
			var selectWindow = new TabPermissions.ActiveDirectory.Views.SelectDomainUserWindow();

			var viewModel = new TabPermissions.ActiveDirectory.ViewModel.SelectDomainObjectsViewModel(selectWindow);
			selectWindow.DataContext = viewModel;

			var selectResult = new DialogWindow(this, Strings.PermissionsEditor.Ad, selectWindow).ShowDialog();
			// Any result other than an explicit true ends without adding users.
			if (selectResult != true)
			{
				return;
			}

			foreach (var user in viewModel.GetSelectedObjects())
			{
				// Each selected object goes through AddNewUser, so a failing user shows its own
				// message and the others are still added.
				AddNewUser(user);
			}
		}

		void bDelUser_Click(object sender, RoutedEventArgs e)
		{
			User currentUser = UsersListBox.SelectedItem as User;
			if (currentUser == null)
				return;

			_commonConfig.RemoveUser(currentUser);
			_users.Remove(currentUser);
		}

		void lbUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			//Очищаем содержимое полей паролей
			PasswordBox.Password = "      ";
			ConfimPasswordBox.Password = "      ";
		}

		void bApplyPassword_Click(object sender, RoutedEventArgs e)
		{
			if (PasswordBox.Password != ConfimPasswordBox.Password)
			{
				GUIcommon.ShowInfo(this, Strings.PermissionsEditor.PasswordsMismatch);
				return;
			}

			User currentUser = UsersListBox.SelectedItem as User;
			if (currentUser == null)
			{
				GUIcommon.ShowInfo(this, Strings.PermissionsEditor.NoUsersSelected);
				return;
			}

			// Untouched filler text means no new password was entered.
			if (PasswordBox.Password == "      ")
			{
				return;
			}

			// Surrounding spaces are trimmed before the password is applied.
			string newPassword = PasswordBox.Password.Trim();
			currentUser.ApplyPassword(newPassword);
			GUIcommon.ShowInfo(this, Strings.PermissionsEditor.PasswordApplied);
			//Очищаем содержимое полей паролей
			PasswordBox.Password = "      ";
			ConfimPasswordBox.Password = "      ";
		}

		/// <summary>
		/// Обработчик события получения фокуса для полей ввода паролей.
		/// </summary>
		private void pb_GotFocus(object sender, RoutedEventArgs e)
		{
			PasswordBox pb = (PasswordBox)sender;
			// Whitespace-only content, including the six-space filler, is cleared so the user
			// types into an empty box.
			if (String.IsNullOrWhiteSpace(pb.Password))
			{
				pb.Password = String.Empty;
			}
		}

		void bUserUp_Click(object sender, RoutedEventArgs e)
		{
			// This covers both no selection (-1) and the first row, which cannot move up.
			if (UsersListBox.SelectedIndex <= 0)
				return;

			int selectedIndex = UsersListBox.SelectedIndex;
			// The same indices are applied to the config because the displayed list mirrors its
			// order. For example, selected index 2 moves to 1 in both.
			_users.Move(selectedIndex, selectedIndex - 1);
			_commonConfig.MoveUser(selectedIndex, selectedIndex - 1);
		}

		void bUserDown_Click(object sender, RoutedEventArgs e)
		{
			if (UsersListBox.SelectedIndex < 0 || UsersListBox.SelectedIndex == (_users.Count - 1))
				return;

			int selectedIndex = UsersListBox.SelectedIndex;
			_users.Move(selectedIndex, selectedIndex + 1);
			_commonConfig.MoveUser(selectedIndex, selectedIndex + 1);
		}
		#endregion
	}

	/// <summary>
	/// When RoutedEvent reaches the associated element, the bound CheckBox is unchecked.
	/// RoutedEvent must be set before attaching, because it is read when the handler is added and
	/// again when it is removed.
	/// </summary>
	internal class UncheCheckBoxBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty CheckBoxProperty =
				DependencyProperty.Register("CheckBox", typeof(CheckBox), typeof(UncheCheckBoxBehavior),
						new PropertyMetadata(null));

		public CheckBox CheckBox
		{
			get { return (CheckBox)GetValue(CheckBoxProperty); }
			set { SetValue(CheckBoxProperty, value); }
		}

		public static readonly DependencyProperty RoutedEventProperty =
				DependencyProperty.Register("RoutedEvent", typeof(RoutedEvent), typeof(UncheCheckBoxBehavior),
						new PropertyMetadata(null));

		public RoutedEvent RoutedEvent
		{
			get { return (RoutedEvent)GetValue(RoutedEventProperty); }
			set { SetValue(RoutedEventProperty, value); }
		}

		private readonly RoutedEventHandler _routedEventHandler;

		public UncheCheckBoxBehavior()
		{
			// The handler is kept in a field so OnDetaching removes the same delegate that
			// OnAttached added.
			this._routedEventHandler = this.OnEvent;
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.AddHandler(this.RoutedEvent, this._routedEventHandler);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			this.AssociatedObject.RemoveHandler(this.RoutedEvent, this._routedEventHandler);
		}

		private void OnEvent(object sender, RoutedEventArgs e)
		{
			if (this.CheckBox != null)
			{
				this.CheckBox.IsChecked = false;
			}
		}
	}
}
