/*
 * Code-behind for the registration view; it copies the typed e-mail into the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Localization.Strings;
using Configurator.TabPermissions.BotService;

namespace Configurator.TabPermissions.BotService
{
    public partial class BotServiceRegistringView : UserControl
    {
        public BotServiceRegistringView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Login changes only for a BotServiceRegistringVm DataContext with a non-empty box;
        /// otherwise the previous login stays.
        /// </summary>
        private void OnRegistringClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is BotServiceRegistringVm vm &&
                EmailTextBox.Text != string.Empty)
            {
                vm.Login = EmailTextBox.Text;
            }
        }
    }
}
