/*
 * Runs a dialog that checks each server of a system configuration in the background and shows one
 * status line per server. On load, the view model's CommonConfig is turned into one row per
 * server, the rows are bound to the list, and a BackgroundWorker queries the servers in turn. The
 * worker never touches rows: it reports a CheckChange through ReportProgress, and the progress
 * handler finds the row by server id and updates its Status. Unloading requests cancellation,
 * which is seen only between servers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK.Helpers;
using Strings = Localization.Strings;
using Common.Helpers;

namespace Configurator.TabServers
{
    /// <summary>
    ///     Диалоговое окно проверки состояния серверов.
    /// </summary>
    public partial class CheckServersStates
    {
        /// <summary>
        /// Rows shown in LvServers, changed only by StartChecking and the progress handler on the
        /// UI thread.
        /// </summary>
        private readonly ObservableCollection<CheckDataSource> _checkSrcList = new ObservableCollection<CheckDataSource>();
        /// <summary>
        /// Set by StartChecking before the worker starts; the worker reads the server list, count
        /// and system id from it.
        /// </summary>
        private Gardalor.Config.CommonConfig _commonConfig;
        private readonly BackgroundWorker _worker = new BackgroundWorker();

        public CheckServersStates()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _worker.CancelAsync();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Without a CheckServersStatesVm data context nothing is checked and the list stays
            // empty.
            if (!(DataContext is CheckServersStatesVm vm))
                return;
            StartChecking(vm.CommonConfig);
        }

        /// <summary>
        ///     Производит подготовку списка серверов для проверки и запускает фоновую процедуру анализа состояния служб серверов и
        ///     их конфигурационного(ых) файла(ов).
        /// </summary>
        /// <param name="config">Конфигурация системы</param>
        private void StartChecking(CommonConfig config)
        {
            _commonConfig = config;
            foreach (var server in config.Servers)
            {
                // Each row starts with an empty status until the worker's first report for that
                // server.
                var badge = new CheckDataSource
                    {
                        ServerId = server.Id,
                        ServerName = server.Name,
                        Status = ""
                    };
                _checkSrcList.Add(badge);
            }
            LvServers.ItemsSource = _checkSrcList;
            // Both options must be enabled, because ReportProgress and CancelAsync throw
            // InvalidOperationException otherwise.
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += worker_DoWork;
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            _worker.RunWorkerAsync();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var change = e.UserState as CheckChange;
            // A UserState that is not a CheckChange is ignored; every row with a matching ServerId
            // is updated.
            if (change == null) return;
            foreach (var info in _checkSrcList)
            {
                if (info.ServerId == change.ServerId)
                    info.Status = change.NewStatus;
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1305:SpecifyIFormatProvider", MessageId = "System.Convert.ToString(System.Object)"), 
            SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var count = _commonConfig.ServersCount;
            var ord = 0;
            foreach (var server in _commonConfig.Servers)
            {
                // Cancellation is honoured only here, so a request already sent completes before
                // the loop exits.
                if (_worker.CancellationPending)
                    return;
                
                // Each server gets two reports: a checking status before the request and the
                // result after it. The percentage counts finished servers, so with 4 servers the
                // first report is 0 and the one after the first result is 25.
                _worker.ReportProgress(100 * ord / count, new CheckChange(server.Id, Strings.Configurator.CheckServersStatesForm.InCheckingStatus));
                var servAddr = server.GetServerUrl();
                string status;

                try
                {
                    var si = (ServerInfo)ServerRequestSender.Send(new ServerInfoRequest(servAddr));
                    // An empty ConfigId means the server is not configured, and a different id
                    // means it belongs to another system. Only a matching id shows the
                    // configuration name and its timestamp converted to local time.
                    if (si.ConfigId == Guid.Empty)
                    {
                        status = Strings.Configurator.CheckServersStatesForm.ServerIsNotConfigured;
                    }
                    else if (si.ConfigId != _commonConfig.Id)
                    {
                        status = Strings.Configurator.CheckServersStatesForm.ServerBelongsToAnotherSystem;
                    }
                    else
                    {
                        status = string.Format(Strings.Configurator.CheckServersStatesForm.ServerInfo, si.ConfigName, si.ConfigTimeStamp.ToLocalTime());
                    }
                }
                catch (ServerLicenseException)
                {
                    status = Strings.Common.MsgIncorrectLicense;
                }
                catch (ServerArchiveFilesCorrupted)
                {
                    status = Strings.Common.MsgArchiveFilesCorrupted;
                }
                catch (Gardalor.ClientServer.ClientLib.ServerConnectionException)
                {
                    status = Strings.Common.MsgServerUnavailable;
                }
                catch (Exception exc)
                {
                    // Any other failure, including a response that is not a ServerInfo, is logged
                    // and shown as unavailable.
                    Trace.Log(exc, "");
                    status = Strings.Common.MsgServerUnavailable;
                }
                ord++;
                _worker.ReportProgress(100 * ord / count, new CheckChange(server.Id, status));
            }
        }

        /// <summary>
        /// Row model whose properties notify through BaseViewModel's get and set helpers, so the
        /// list refreshes when Status changes.
        /// </summary>
        private class CheckDataSource : BaseViewModel
        {
            public Guid ServerId
            {
                get { return NotifyPropertyGet(() => ServerId); }
                set { NotifyPropertySet(() => ServerId, value); }
            }

            public string ServerName
            {
                get { return NotifyPropertyGet(() => ServerName); }
                set { NotifyPropertySet(() => ServerName, value); }
            }

            public string Status
            {
                get { return NotifyPropertyGet(() => Status); }
                set { NotifyPropertySet(() => Status, value); }
            }
        }

        /// <summary>
        /// Immutable payload passed from the worker to the UI thread through ReportProgress.
        /// </summary>
        private class CheckChange
        {
            public Guid ServerId { get; }
          public string NewStatus { get; }

            public CheckChange(Guid serverId, string newStatus)
            {
                ServerId = serverId;
                NewStatus = newStatus;
            }
        }
    }
}
