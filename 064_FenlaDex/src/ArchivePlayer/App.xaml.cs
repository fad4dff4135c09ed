/*
 * On startup, builds the SDK application from the FenlaDex module and constructor with the
 * command-line arguments, then sets up tablet support, the GUI, the theme and standard resources.
 */
using System.Windows;
using Gardalor.GUI;
using GUISDK;

namespace ArchivePlayer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>

    public partial class App : Application
    {
       
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var app = SdkApplication.Create<FenlaDex.FenlaDexModule>(
                new FenlaDex.FenlaDexConstructor(),
                new LoadAppSettings(e.Args, true));
            SensorScreenHelper.FixWpfTabletSupportProblems();
            // The GUI is initialized on the application created above.
            app.InitializeGui();
            StandardThemeGenerator.GenerateTheme();
            SdkGui.InitializeStandartResources();
        }
    }
}
