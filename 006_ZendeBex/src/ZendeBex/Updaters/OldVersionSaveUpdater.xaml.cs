/*
 * Code-behind for a WPF control that shows a localized warning naming the client installer. Its
 * button lets the user save a copy of that installer through a save dialog, and then opens the
 * folder it was saved to.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Forms;
using UpdaterCommon;

namespace ZendeBex.Updaters
{
    /// <summary>
    /// Interaction logic for OldVersionSaveUpdater.xaml
    /// </summary>
    public partial class OldVersionSaveUpdater : System.Windows.Controls.UserControl
    {
        private readonly string _clientInstallerName;

        public string UserName => Environment.UserName;

        public OldVersionSaveUpdater(string clientInstallerName)
        {
            _clientInstallerName = clientInstallerName;

            InitializeComponent();
        }

        public string WarningText
        {
            get
            {
                // The format is looked up for the current UI culture. If the resource manager
                // returns null, the Localization property's value is used instead. Placeholder {0}
                // receives only the installer's file name, not its full path.
                var fmt = Localization.Localization.ResourceManager.GetString(nameof(Localization.Localization.OldVersionUpdateWarningFormatString), Thread.CurrentThread.CurrentUICulture);
                if (fmt == null)
                {
                    fmt = Localization.Localization.OldVersionUpdateWarningFormatString;
                }
                return string.Format(fmt, Path.GetFileName(_clientInstallerName));
            }
        }

        private void ButtonBase_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            using (var saveFileDialog = new SaveFileDialog
            {
                FileName = Path.GetFileName(_clientInstallerName),
                InitialDirectory = @"C:\"
            })
            {
                var result = saveFileDialog.ShowDialog();

                // If the dialog is cancelled or closed, nothing is copied.
                if (result != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    // An existing file at the chosen path is overwritten. Copy or folder-opening
                    // errors are only logged.
                    File.Copy(_clientInstallerName, saveFileDialog.FileName, true);
                    string directoryName = Path.GetDirectoryName(saveFileDialog.FileName);
                    if (directoryName != null)
                    {
                        System.Diagnostics.Process.Start(directoryName);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog("Ошибка при копировании инсталятора или открытии папки" + ex);
                }
            }

        }
    }
}
