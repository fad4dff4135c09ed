/*
 * Asks each configured server for its configuration info on a background worker and shows a status
 * per server, with a progress bar. StartChecking stores the configuration, adds one row per server
 * with an empty status, binds the rows and starts the worker. The worker sends a "checking" status
 * before each request and the outcome after it. The UI-thread progress handler copies each status
 * into the row with the matching server id, and that row's notifying setters refresh the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Configurator
{
    /// <summary>
    /// Окно отображения информации о состояния серверов.
    /// </summary>
    public partial class CheckServersStatesForm : System.Windows.Window
    {
        CommonConfig commonConfig;
        /// <summary>
        /// Row model whose setters raise PropertyChanged, so status updates made after binding
        /// appear in the list view.
        /// </summary>
        private class CheckDataSource : INotifyPropertyChanged
        {
            Guid serverId;
            string serverName;
            string status;

            public Guid ServerId
            {
                get { return serverId; }
                set 
                {
                    serverId = value;
                    this.OnProperyChanged("ServerId");
                }
            }
            public string ServerName
            {
                get { return serverName; }
                set
                {
                    serverName = value;
                    this.OnProperyChanged("ServerName");
                }
            }
            public string Status
            {
                get { return status; }
                set 
                {
                    status = value;
                    this.OnProperyChanged("Status");
                }
            }
            private void OnProperyChanged(string propName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propName));
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        private ObservableCollection<CheckDataSource> checkSrcList = new ObservableCollection<CheckDataSource>();

        /// <summary>
        /// Carries one status update from the worker thread to the UI thread through the progress
        /// UserState.
        /// </summary>
        private class CheckChange
        {
            private Guid serverId;
            private string newStatus;

            public Guid ServerId
            {
                get { return serverId; }
                set { this.serverId = value; }
            }
            public string NewStatus
            {
                get { return newStatus; }
                set { this.newStatus = value; }
            }

            public CheckChange(Guid serverId, string newStatus)
            {
                this.serverId = serverId;
                this.newStatus = newStatus;
            }
        }

        private BackgroundWorker worker = new BackgroundWorker();

        public CheckServersStatesForm()
        {
            InitializeComponent();
        }

        public void StartChecking(CommonConfig commonConfig)
        {
            this.commonConfig = commonConfig;

            foreach (SecServer secServer in commonConfig.Servers)
            {
                CheckDataSource cds = new CheckDataSource();
                cds.ServerId = secServer.Id;
                cds.ServerName = secServer.Name;
                cds.Status = "";

                this.checkSrcList.Add(cds);
            }

            this.lvServers.ItemsSource = this.checkSrcList;
            
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            this.worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            this.worker.RunWorkerAsync();
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.pgBar.Value = e.ProgressPercentage;
            // Only updates of this type change rows; every row with the matching server id gets
            // the new status.
            CheckChange cr = e.UserState as CheckChange;
            if (cr != null)
                foreach (CheckDataSource cds in this.checkSrcList)
                {
                    if (cds.ServerId == cr.ServerId)
                        cds.Status = cr.NewStatus;
                }
        }

        /// <summary>
        /// Progress is 100 * finished / ServersCount. With 4 servers the reports read 0 then 25 for
        /// the first server, 25 then 50 for the second, and so on up to 100.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            int percentage = this.commonConfig.ServersCount;
            int current = 0;
            foreach (SecServer ss in this.commonConfig.Servers)
            {
                // Cancellation is checked once per server before its request, so a request already
                // in progress runs to the end.
                if (this.worker.CancellationPending)
                    return;

                this.worker.ReportProgress(100 * current / percentage, new CheckChange(ss.Id, Strings.Configurator.CheckServersStatesForm.InCheckingStatus));

                string serverUri = UPnPServers.CreateUri(ss.Ip, ss.Port);
                string status = "";
                try
                {
                    ServerInfo serverInfo = (ServerInfo)ServerRequestProcessor.ProcessRequest(new ServerInfoRequest(serverUri));

                    // An empty ConfigId means the server has no configuration. A different id
                    // means it holds another system's configuration. A matching id shows the
                    // configuration name and its time stamp converted to local time.
                    if (serverInfo.ConfigId == Guid.Empty)
                    {
                        status = Strings.Configurator.CheckServersStatesForm.ServerIsNotConfigured;
                    }
                    else
                    {
                        if (serverInfo.ConfigId != this.commonConfig.Id)
                            status = Strings.Configurator.CheckServersStatesForm.ServerBelongsToAnotherSystem;
                        else
                            status = string.Format(Strings.Configurator.CheckServersStatesForm.ServerInfo, serverInfo.ConfigName, serverInfo.ConfigTimeStamp.ToLocalTime());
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
                catch (Exception ex)
                {
                    // Unexpected errors are logged and then shown with the same text as an
                    // unreachable server.
                    ConfiguratorMain.Logger.LogException(ex);
                    status = Strings.Common.MsgServerUnavailable;
                }

                current++;
                // The final status is reported after incrementing, so the bar reaches 100 when the
                // last server finishes.
                this.worker.ReportProgress(100 * current / percentage, new CheckChange(ss.Id, status));
            }
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            // This only requests cancellation; DoWork stops at its next check between servers.
            this.worker.CancelAsync();
            this.Close();
        }
    }
}
