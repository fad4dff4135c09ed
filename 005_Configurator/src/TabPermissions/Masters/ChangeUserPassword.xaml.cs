using System.Windows;

namespace Configurator.TabPermissions.Masters
{
    /// <summary>The view of ChangeUserPasswordVm: the new password and its confirmation (a password box binds no text, so it is handed on here).</summary>
    internal partial class ChangeUserPassword
    {
        public ChangeUserPassword()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ChangeUserPasswordVm;
            if (vm == null)
                return;
            vm.UserPasswordNoHash = PasswordBox.Password;
            vm.UserPasswordConfirmNoHash = ConfirmPasswordBox.Password;
        }
    }
}
