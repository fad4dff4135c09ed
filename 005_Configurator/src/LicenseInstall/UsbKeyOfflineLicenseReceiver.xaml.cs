/*
 * Code-behind for the offline USB license step. It keeps a reference to its view model when
 * DataContext becomes one. When the user picks a .lic file, it shows the file's path and passes
 * the file's entire contents to that view model, which enables Next.
 */
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Логика взаимодействия для UsbKeyOfflineLicenseReceiver.xaml
    /// </summary>
    public partial class UsbKeyOfflineLicenseReceiver : UserControl
    {
        private UsbKeyOfflineLicenseReceiverVm _usbKeyOfflineLicenseReceiverVm;

        public UsbKeyOfflineLicenseReceiver()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Contexts of any other type, including null, are ignored, and the previously stored view
        /// model is kept.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var dataContext = dependencyPropertyChangedEventArgs.NewValue as UsbKeyOfflineLicenseReceiverVm;
            if (dataContext == null)
                return;
            _usbKeyOfflineLicenseReceiverVm = dataContext;
        }

        /// <summary>
        /// Cancelling the dialog leaves the shown path and the loaded data unchanged.
        /// </summary>
        private void SelectFile(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = string.Format("*.{0}", "lic"),
                Filter = Localization.Strings.Configurator.LicenseInstallWindow.LicenseDialogFilter + string.Format("|*.{0}", "lic")
            };

            if (openFileDialog.ShowDialog() == true)
            {
                TextBoxFilePath.Text = openFileDialog.FileName;
                var fileBytes = File.ReadAllBytes(openFileDialog.FileName);
                _usbKeyOfflineLicenseReceiverVm.UsbKeyLicenseData = fileBytes;
            }
        }


    }
}
