using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Configurator.LicenseInstall
{
    /// <summary>Opens the licence file of an offline soft key activation (SoftKeyOfflineOpenKeyFileVm).</summary>
    public partial class SoftKeyOfflineOpenKeyFileView : UserControl
    {
        public SoftKeyOfflineOpenKeyFileView()
        {
            InitializeComponent();
        }

        private void SelectFile(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as SoftKeyOfflineOpenKeyFileVm;
            var openFileDialog = new OpenFileDialog
            {
                Filter = Localization.Strings.Configurator.LicenseInstallWindow.LicenseDialogFilter + "|*.*"
            };
            if (viewModel != null && openFileDialog.ShowDialog() == true)
            {
                TextBoxFilePath.Text = openFileDialog.FileName;
                viewModel.SoftKeyLicenseData = File.ReadAllBytes(openFileDialog.FileName);
            }
        }
    }
}
