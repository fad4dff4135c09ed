/*
 * Shows a block reason and an unblock button, and passes the button click on to the enclosing
 * UnblockServerWindow.
 */
using System.Windows;
using System.Windows.Controls;

using Gardalor.GUI;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for UnblockServerPage.xaml
    /// </summary>
    public partial class UnblockServerPage : UserControl
    {
        public UnblockServerPage()
        {
            InitializeComponent();
        }

        public string Reason
        {
            // A non-empty reason shows the reason panel, and a null or empty one hides it.
            set 
            {
                if (!string.IsNullOrEmpty(value))
                {
                    spReason.Visibility = Visibility.Visible;
                    tbReason.Text = value;
                }
                else
                    spReason.Visibility = Visibility.Hidden;
            }
        }

        private void bUnblock_Click(object sender, RoutedEventArgs e)
        {
            GUIcommon.FindAncestor<UnblockServerWindow>(this).UnblockServer();
        }
    }
}
