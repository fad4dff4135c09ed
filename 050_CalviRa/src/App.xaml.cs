/*
 * Application startup and global error handling. On startup it fixes tablet support, applies the
 * GUI style templates, builds the CalviRa module from the command-line arguments and initializes
 * it. It then starts the module runner and loads the standard GUI resources.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.Themes;

namespace CalviRa
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App
    {
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            SensorScreenHelper.FixWpfTabletSupportProblems();

            GuiSdkStyleDictionary.ApplyTemplates(Application.Current);

            var calviRaModule = GardalorModuleFactory
                .ConstructForMistyMod<CalviRaModule>(new CalviRaConstructor(),
                    new CalviRaModuleInitializeParams(e.Args, true));
            calviRaModule.Initialize();
            GardalorModulesRunner.Start();
            GUISDK.SdkGui.InitializeStandartResources();
        }

        private void App_OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            ErrorNotifier.ShowError(string.Format("Необработанное исключение.\n{0}", e.Exception));

            // Marking the exception handled stops WPF from shutting the application down, so the
            // error box is shown and the application keeps running.
            e.Handled = true;
        }
    }
}
