/*
 * Groups the licence installer's MainWindow strings under one nested class. Each key has the
 * three-part form "LicenceInstaller.MainWindow.<PropertyName>" and is looked up through
 * LocalizationManager.Instance.Translate on every read.
 */
namespace Localization.Strings
{
    /// <summary>
    /// The outer class holds no properties of its own; only the nested MainWindow class supplies
    /// keys.
    /// </summary>
    public static class LicenceInstaller
    {
        /// <summary>
        /// MainWindow
        /// </summary>
        public static class MainWindow
        {
            public static string BrowseButton => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.BrowseButton");

            public static string ErrorBoxTitle => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.ErrorBoxTitle");

            public static string FilePathLabel => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.FilePathLabel");

            public static string InstallButton => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.InstallButton");

            public static string InstallProcessError => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.InstallProcessError");

            public static string InstallProcessException => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.InstallProcessException");

            public static string LicenceFileNotFound => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.LicenceFileNotFound");

            public static string LicenceInstalled => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.LicenceInstalled");

            /// <summary>
            /// Returns whatever Translate gives for its key at read time. The property applies no
            /// formatting, so any structure the caller needs must already be in the translated
            /// text.
            /// </summary>
            public static string OpenFileDialogFilter => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.OpenFileDialogFilter");

            public static string WindowTitle => LocalizationManager.Instance.Translate("LicenceInstaller.MainWindow.WindowTitle");
        }
    }
}
