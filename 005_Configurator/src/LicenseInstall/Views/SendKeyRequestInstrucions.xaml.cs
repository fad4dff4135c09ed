/*
 * Shows instructions for sending a licence request file. Its buttons open Explorer on that file,
 * save the instruction text to a chosen text file, and close the window that holds the control.
 */
namespace Configurator.LicenseInstall.Views
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using GUISDK.Helpers;
    using Localization;
    using Strings = Localization.Strings;
    using Microsoft.Win32;

    public partial class SendKeyRequestInstrucions : UserControl
    {
        private readonly string _c2VFilePath;

        public SendKeyRequestInstrucions(string c2VFilePath)
        {
            InitializeComponent();
            _c2VFilePath = c2VFilePath;
        }

        private void OpenFolder_OnClick(object sender, RoutedEventArgs e)
        {
            // Explorer's /select switch opens the folder with the file highlighted. The quotes
            // keep a path with spaces together as one argument.
            Process.Start("explorer.exe", string.Format("/select, \"{0}\"", _c2VFilePath));
        }

        private void SaveInstructions_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var saveFileDialog = new SaveFileDialog
                {
                    DefaultExt = "*.txt",
                    FileName = "MelneDorInstallKeyReadme.txt",
                    Filter = "Text files|*.txt",
                };

                // ShowDialog returns bool?, so comparing to true treats both false and null as no
                // save.
                if (saveFileDialog.ShowDialog() == true)
                {
                    File.WriteAllText(saveFileDialog.FileName, Strings.Configurator.LicenseInstallWindow.McKeyReceiveInstructions);
                }
            }
            catch (Exception exception)
            {
                // Any failure from the dialog or the write is only logged, and the user sees no
                // message.
                Logger.LogException(exception, "kfkfglgfd.;gfd;gfd");
            }
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the nearest Window ancestor that AncestorHelper finds for this control.
            AncestorHelper.FindAncestor<Window>(this).Close();
        }
    }
}
