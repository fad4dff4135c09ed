/*
 * Builds and shows the modal license installation window and returns how it ended. CreateAndStart
 * wires a task runner that puts each wizard step into the template view. It creates the wizard
 * with providers that use 15000 ms timeouts, starts it, and blocks in ShowDialog. The success and
 * failure events close the window, and a closing handler asks the user to confirm and records
 * cancellation in a static flag. The result is read from that flag and a local success flag once
 * the window has closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Gardalor;
using Gardalor.ClientServer.LicenseInstall;
using Gardalor.GUI;
using Configurator.Common;
using GUISDK.Controls;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.LicenseInstall
{
    internal class LicenseInstallerConstructor
    {
        /// <summary>
        /// The flag is static so that the static Closing handler can set it; CreateAndStart resets
        /// it on every call.
        /// </summary>
        private static bool _licenseInstallationWasCancelled;

        public static LicenseInstallationStatus CreateAndStart(string ip, int port, AuthInfo authInfo)
        {
            _licenseInstallationWasCancelled = false;

            var parentWindow = GUIcommon.FindActiveWindow();
            var licenseUpdated = false;

            LicenseInstallLogger.LogInfo($"Создание окна установки лицензии, ip: {ip}, port: {port}, login: {authInfo.UserName}");

            var licenseInstallView = new LicenseInstallerTemplateView();
            var licenseInstallTaskRunner = new LicenseInstallTaskRunner(licenseInstallView);

            var window = new McStyledWindow
            {
                Owner = parentWindow,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Localization.Strings.Configurator.LicenseInstallWindow.Title,
                SizeToContent = SizeToContent.WidthAndHeight,
                Content = licenseInstallView
            };

            window.Closing += McStyledWindowOnClosing;

            var activationServiceProvider = new ActivationServiceProvider(15000);
            var serverLicenseKeysInfoProvider = new ServerLicenseKeysInfoProvider(ip, port, authInfo, 15000);

            var licenseInstallerWizzard = new LicenseInstallerWizard(licenseInstallTaskRunner, activationServiceProvider, serverLicenseKeysInfoProvider, ip, port);

            // При успешном окончании установки - завершить работу мастера установки лицензии
            licenseInstallerWizzard.InstallationSuccess += () =>
            {
                LicenseInstallLogger.LogInfo("Успешное завершение инсталяции");
                licenseUpdated = true;
                window.Close();
            };

            // При неудачном окончании установки - завершить работу мастера установки лицензии
            licenseInstallerWizzard.InstallationFailed += () =>
            {
                LicenseInstallLogger.LogInfo("Неудачное завершение инсталяции");
                window.Close();
            };

            // Реагируем на окончание выполнения задач
            licenseInstallTaskRunner.TaskLaunched += task =>
            {
                LicenseInstallLogger.LogInfo($"Открываю окно: {task}");

                // Once a final step is shown, the Next button reads Finish and the confirmation
                // handler is detached, so closing from then on neither prompts nor counts as a
                // cancellation.
                if (task is SuccessFinishedVm || task is ErrorOccuredVm)
                {
                    licenseInstallView.NextButtonCaption = Strings.Configurator.LicenseInstallWindow.FinishButton;
                    window.Closing -= McStyledWindowOnClosing;
                }
            };

            LicenseInstallLogger.LogInfo($"Открываю окно установки лицензии");
            // The wizard is started before ShowDialog, which blocks until the window is closed.
            licenseInstallerWizzard.StartInstallation();

            window.ShowDialog();

            // Cancellation is checked first, so a confirmed close returns Cancelled even if
            // licenseUpdated was set; any other close without success returns Failed.
            if(_licenseInstallationWasCancelled)
                return LicenseInstallationStatus.Cancelled;

            if (!licenseUpdated)
                return LicenseInstallationStatus.Failed;

            return LicenseInstallationStatus.Succeeded;
        }

        private static void McStyledWindowOnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // If the user declines, closing is cancelled and the flag stays false; the sender is
            // passed on as a Window.
            if (!GUIcommon.ConfirmDlg(sender as Window, Strings.Configurator.LicenseInstallWindow.AreYouSureFinishInstallation))
            {
                cancelEventArgs.Cancel = true;
                return;
            }
            _licenseInstallationWasCancelled = true;
        }

        private class LicenseInstallTaskRunner : ILicenseInstallTaskRunner
        {
            private readonly LicenseInstallerTemplateView _licenseInstallerTemplateView;

            public event Action<LicenseInstallStepVm> TaskLaunched;

            public LicenseInstallTaskRunner(LicenseInstallerTemplateView licenseInstallerTemplateView)
            {
                if (licenseInstallerTemplateView == null) throw new ArgumentNullException("licenseInstallerTemplateView");
                _licenseInstallerTemplateView = licenseInstallerTemplateView;
            }
                        
            public void RunTask(LicenseInstallStepVm licenseInstallStepVm)
            {
                // The step is assigned as DataContext before TaskLaunched is raised, so
                // subscribers find it already set and can adjust the view, as the Finish caption
                // change does.
                _licenseInstallerTemplateView.DataContext = licenseInstallStepVm;

                if (TaskLaunched != null)
                    TaskLaunched(licenseInstallStepVm);
            }
        }
    }
}
