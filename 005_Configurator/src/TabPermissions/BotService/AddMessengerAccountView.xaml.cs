/*
 * Code-behind for the account dialog view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.BotService
{
    public partial class AddMessengerAccountView
    {
        public AddMessengerAccountView()
        {
            InitializeComponent();
        }
    }
}
