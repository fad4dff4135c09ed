/*
 * Starts the WPF application through the app host and gives the host a constructor object that
 * builds, runs and releases the app's object graph. Construct takes the config reader and
 * terminator from the service locator and wires self-diagnostics, a shared issue raiser,
 * authentication history and the main window into the constructor's fields. Run depends on those
 * fields, so Construct must come first. Release disposes the window, the issue view model and the
 * diagnostics.
 */
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.SelfDiagnostics;
using GorizontStatusApp.ClientServer;
using Localization;

namespace SolraRix
{
    public partial class App
    {
        private void Application_Startup(object sender, System.Windows.StartupEventArgs e)
        {
            SensorScreenHelper.FixWpfTabletSupportProblems();
            // The module passed here registers the config reader that Construct later gets from
            // the locator.
            appHoster.AppHosting.AppHosting.CreateForApp<BelsaTiaModule>(new BelsaTiaConstructor()).Start();
        }
    }

    internal class BelsaTiaConstructor : appHoster.AppHosting.IAppConstructor
    {
        private AuthHistoryController _authHistoryController;
        private MainWindow _mainWindow;
        private IssuesContainerViewModel _issuesContainerViewModel;
        private StatusInfoSelfDiagnostics _statusInfoSelfDiagnostics;

        public void Construct(appHoster.AppHosting.IServiceLocator serviceLocator)
        {
            var singleServerConfigReader = serviceLocator.GetInstance<ISingleServerConfigReader>();
            var appTerminator = serviceLocator.GetInstance<appHoster.AppHosting.IAppTerminator>();

            _statusInfoSelfDiagnostics = CreateStatusInfoSelfDiagnostics(singleServerConfigReader);
            var issueRaiser = new IssueRaiser();
            ((CoreSelfDiagnostics)_statusInfoSelfDiagnostics).SetIssueRaiser(issueRaiser);
            _issuesContainerViewModel = new IssuesContainerViewModel(_statusInfoSelfDiagnostics) { IsResolvedIssuesVisible = false };

            var authHistoryPathProvider = new AuthHistoryPathProvider(new ClientConfigRootPathProvider().ConfigPaths);
            _authHistoryController = new AuthHistoryController(authHistoryPathProvider);
            var authenticationService = new AuthenticationService(_authHistoryController, _statusInfoSelfDiagnostics);

            _mainWindow = new MainWindow(singleServerConfigReader,
                                         authenticationService,
                                         issueRaiser,
                                         _statusInfoSelfDiagnostics,
                                         _issuesContainerViewModel,
                                         appTerminator);
        }

        public void Run(appHoster.AppHosting.IAppTerminator appTerminator)
        {
            // Fields are dereferenced without null checks here, so Construct must have completed.
            _authHistoryController.InitializeEncryption();
            _statusInfoSelfDiagnostics?.Start();
            _mainWindow.Show();
        }

        public void Release()
        {
            // The window goes first, then the view model, and last the diagnostics the view model
            // was built on.
            _mainWindow?.Dispose();
            _issuesContainerViewModel?.Dispose();
            _statusInfoSelfDiagnostics?.Dispose();
        }

        private static StatusInfoSelfDiagnostics CreateStatusInfoSelfDiagnostics(ISingleServerConfigReader singleServerConfigReader)
        {
            var connectionParameters = ConnectionParametersFactory.TryGetConnectionParameters(singleServerConfigReader);
            // With no connection parameters, an error is logged and diagnostics are built without
            // a status service client, so startup continues.
            if (connectionParameters == null)
            {
                LoggerManager.GetLogger("SelfDiagnostics").LogError("Не удалось создать параметры для подключения к серверу");
                return new StatusInfoSelfDiagnostics();
            }
            return new StatusInfoSelfDiagnostics(GorizontStatusServiceClient.Create(connectionParameters, singleServerConfigReader));
        }
    }
}
