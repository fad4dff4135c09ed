using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.Reports;
using GUISDK.Controls;

namespace GUISDK.Reports
{
    /// <summary>
    /// A plug-in report: the settings control gives the search state (read on the UI thread), the
    /// report is built from it in the background, and the outcome is told through SuccesCompleted
    /// or ExeptionOccured on the UI thread.
    /// </summary>
    public abstract class BasePluginReport<TReportState> : IPluginReport
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private CancellationTokenSource _cancellation;
        private int _completedBuild;
        private int _build;

        public abstract Guid PluginId { get; }

        /// <summary>The report's button text; by default the translated name of its ReportLocalizedName attribute.</summary>
        public virtual string ButtonReportText
        {
            get
            {
                var name = (ReportLocalizedNameAttribute) Attribute.GetCustomAttribute(GetType(), typeof(ReportLocalizedNameAttribute));
                return name == null ? string.Empty : Localization.LocalizationManager.Instance.Translate(name.Value);
            }
        }

        public event Action SuccesCompleted;

        public event Action<string> ExeptionOccured;

        public virtual bool IsAutoBuildReportAtStartup
        {
            get { return false; }
        }

        public virtual bool IsReportContentScrollDisabled
        {
            get { return false; }
        }

        protected IPluginClientToolSet PluginClientToolSet { get; private set; }

        protected IPluginReportSettings PluginReportSettings { get; private set; }

        protected IFullScreenController FullScreenController { get; private set; }

        public abstract object GetSettingsControl();

        public abstract object GetPresentationControl();

        public virtual void Initialize(IPluginClientToolSet pluginClientToolSet, IPluginReportSettings pluginReportSettings, IFullScreenController fullScreenController)
        {
            PluginClientToolSet = pluginClientToolSet;
            PluginReportSettings = pluginReportSettings;
            FullScreenController = fullScreenController;
        }

        /// <summary>True, with the reason, when the settings do not allow a search.</summary>
        protected abstract bool IsInvalidInputParams(out ReportBuildingException exception);

        /// <summary>Reads the search state from the settings; runs on the UI thread.</summary>
        protected abstract TReportState CreateReportState();

        protected abstract void BuildReportInBackgroundThread(TReportState reportState, IReportBuildingContext reportBuildingContext);

        /// <summary>Checks the settings, then builds the report in the background; a build still running is cancelled.</summary>
        public void BuildReport()
        {
            ReportBuildingException invalid;
            if (IsInvalidInputParams(out invalid))
            {
                RaiseExeptionOccured(invalid != null ? invalid.Message : string.Empty);
                return;
            }

            CancelReportBuilding();
            var cancellation = new CancellationTokenSource();
            _cancellation = cancellation;
            var build = Interlocked.Increment(ref _build);
            var state = CreateReportState();
            var context = new BuildingContext(_dispatcher, cancellation.Token);
            Task.Run(() => BuildReportInBackgroundThread(state, context), cancellation.Token).ContinueWith(task =>
            {
                if (task.IsCanceled || cancellation.IsCancellationRequested)
                    return;
                if (task.IsFaulted)
                {
                    var error = task.Exception.GetBaseException();
                    if (!(error is OperationCanceledException))
                        RaiseExeptionOccured(error.Message);
                    return;
                }
                RaiseSuccesCompleted(build);
            }, TaskScheduler.Default);
        }

        public void CancelReportBuilding()
        {
            _cancellation?.Cancel();
        }

        /// <summary>Tells that the report is ready, now and on the calling (UI) thread; the build then does not tell it again.</summary>
        protected void RaiseSuccesCompletedSync()
        {
            _completedBuild = _build;
            SuccesCompleted?.Invoke();
        }

        /// <summary>Shows a message over the window of the given element.</summary>
        protected void ShowInfo(DependencyObject owner, string message)
        {
            _dispatcher.Invoke(new Action(() => McMessageBox.ShowInfo(owner, message)));
        }

        public virtual void Dispose()
        {
            CancelReportBuilding();
        }

        private void RaiseSuccesCompleted(int build)
        {
            _dispatcher.BeginInvoke(new Action(() =>
            {
                if (_completedBuild == build)
                    return;
                _completedBuild = build;
                SuccesCompleted?.Invoke();
            }));
        }

        private void RaiseExeptionOccured(string message)
        {
            _dispatcher.BeginInvoke(new Action(() => ExeptionOccured?.Invoke(message)));
        }

        private class BuildingContext : IReportBuildingContext
        {
            private readonly Dispatcher _dispatcher;
            private readonly CancellationToken _token;

            public BuildingContext(Dispatcher dispatcher, CancellationToken token)
            {
                _dispatcher = dispatcher;
                _token = token;
            }

            public void InvokeUiSync(Action action)
            {
                _dispatcher.Invoke(action);
            }

            public void ThrowIfCancellationRequested()
            {
                _token.ThrowIfCancellationRequested();
            }
        }
    }
}
