/*
 * Builds a flat table of every channel in the configuration's security-object tree and lets the
 * user export it as CSV or XPS. Each row shows the channel's path, address, camera model, main
 * stream format and server, and marks which of three detectors are enabled. StartChecking must run
 * first: it stores the configuration, which export later reads for the file name. It then fills
 * and binds the rows and starts a background worker that drives the progress bar. Export either
 * writes the rows as semicolon-separated text or renders the list view into an XPS package.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Gardalor.Config;
using Gardalor.GUI;
using System.Text;
using Microsoft.Win32;
using Strings = Localization.Strings;

namespace Configurator
{
    /// <summary>
    /// Окно отображения информации о состояния каналов.
    /// </summary>
    public partial class CheckChannelsStatesForm : System.Windows.Window
    {
        /// <summary>
        /// Set by StartChecking and read by bExport_Click for the default file name.
        /// </summary>
        CommonConfig commonConfig;
        /// <summary>
        /// Row model for one channel. All values are set in StartChecking before the row is added
        /// to the bound collection, so the setters only store the value.
        /// </summary>
        private class CheckDataSource : INotifyPropertyChanged
        {
            string name;
            string address;
            string camera;
            string format;
            string server;
            /// <summary>
            /// Md, Fd and Indexator hold "+" when the matching detector is enabled and an empty
            /// string otherwise.
            /// </summary>
            string md;
            string fd;
            string indexator;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public string Address
            {
                get { return address; }
                set { address = value; }
            }
            public string Camera
            {
                get { return camera; }
                set { camera = value; }
            }
            public string Format
            {
                get { return format; }
                set { format = value; }
            }
            public string Server
            {
                get { return server; }
                set { server = value; }
            }
            public string Md
            {
                get { return md; }
                set { md = value; }
            }
            public string Fd
            {
                get { return fd; }
                set { fd = value; }
            }
            public string Indexator
            {
                get { return indexator; }
                set { indexator = value; }
            }
            private void OnProperyChanged(string propName)
            {
                // The handler is copied into a local first, so a handler removed after the null
                // check is not called through a null reference.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propName));
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// This is both the list view's ItemsSource and the source of the CSV rows.
        /// </summary>
        private ObservableCollection<CheckDataSource> checkSrcList = new ObservableCollection<CheckDataSource>();

        /// <summary>
        /// It holds no data; an instance is only passed as the progress user state.
        /// </summary>
        private class CheckChange
        {
        }

        private BackgroundWorker worker = new BackgroundWorker();

        public CheckChannelsStatesForm()
        {
            InitializeComponent();
        }

        public void StartChecking(CommonConfig commonConfig)
        {
            this.commonConfig = commonConfig;

            // The two queues advance in step, so each dequeued object is paired with its path
            // prefix. The root gets an empty prefix, so its own name never appears in a path.
            Queue<string> secObjNameQueue = new Queue<string>();
            secObjNameQueue.Enqueue("");
            Queue<SecObject> secobjQueue = new Queue<SecObject>();
            secobjQueue.Enqueue(commonConfig.ChannelsConfig.RootSecObject);

            // Breadth-first walk: a channel is added when its owning object is dequeued. Example:
            // root, then child "Building", then its child "Floor 1" holding channel "Cam 3" gives
            // the row name "Building -> Floor 1 -> Cam 3".
            while (secobjQueue.Count > 0)
            {
                SecObject secObj = secobjQueue.Dequeue();
                string secName = secObjNameQueue.Dequeue();

                foreach (SecObject so in secObj.childObjects)
                {
                    secobjQueue.Enqueue(so);
                    secObjNameQueue.Enqueue(secName + so.Name + " -> ");
                }
                foreach (SecChannel ch in secObj.channels)
                {
                    CheckDataSource cds = new CheckDataSource();
                    cds.Name = secName + ch.Name;
                    cds.Address = ch.Ip;
                    cds.Camera = ch.DevModelName;

                    // A format not listed here leaves Format null, which shows as empty in the
                    // grid and in the CSV.
                    switch (ch.MainStreamSettings.StreamFormat)
                    {
                        case VideoStreamFormats.H264:
                            cds.Format = "H.264";
                            break;
                        case VideoStreamFormats.MJPEG:
                            cds.Format = "MJPEG";
                            break;
                        case VideoStreamFormats.MPEG4_Part2:
                            cds.Format = "MPEG4 Part2";
                            break;
                        case VideoStreamFormats.NotSelected:
                            cds.Format = Strings.Configurator.CheckChannelsStatesForm.StreamFormatNotSelected;
                            break;
                    }

                    SecServer server = commonConfig.GetServerByChannel(ch.Id);
                    // A channel with no server gets an empty server column.
                    cds.Server = (server != null) ? server.Name : "";

                    cds.Md = ch.IsMotionDetectorEnabled ? "+" : "";
                    cds.Fd = ch.IsFaceDetectorEnabled ? "+" : "";
                    cds.Indexator = ch.IsIndexatorEnabled ? "+" : "";

                    this.checkSrcList.Add(cds);
                }
            }

            this.lvChannels.ItemsSource = this.checkSrcList;

            // ProgressChanged is raised on the UI thread because the worker was created with the
            // form, so the handler can set the progress bar directly.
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
        }

        /// <summary>
        /// Runs on a pool thread and only reports completion, which moves the bar to 100.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.worker.ReportProgress(100, new CheckChange());
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only sets CancellationPending. Closing does not wait for the worker.
            this.worker.CancelAsync();
            this.Close();
        }

        private void bExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            dialog.FileName = commonConfig.Name;
            dialog.DefaultExt = ".csv";
            dialog.Filter = Strings.Configurator.CheckChannelsStatesForm.ExportDialogFilter1 + "|*.csv|" +
                Strings.Configurator.CheckChannelsStatesForm.ExportDialogFilter2 + "|*.xps";

            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                try
                {
                    // FilterIndex is 1-based and follows the filter order: 1 is CSV and 2 is XPS.
                    if (dialog.FilterIndex == 1)
                    {
                        // The file is written as UTF-16 with a byte-order mark and overwritten if
                        // it exists. Every field, including the last, is followed by a semicolon,
                        // so each line ends with ";".
                        using (var writer = new StreamWriter(dialog.FileName, false, System.Text.Encoding.Unicode))
                        {
                            // The header row comes from the grid's column headers, while the row
                            // fields below are written in a fixed order.
                            foreach (GridViewColumn col in (this.lvChannels.View as GridView).Columns)
                                writer.Write("{0};", col.Header.ToString());
                            writer.WriteLine();
                            foreach (CheckDataSource cds in this.checkSrcList)
                            {
                                writer.Write("{0};", cds.Name);
                                writer.Write("{0};", cds.Address);
                                writer.Write("{0};", cds.Camera);
                                writer.Write("{0};", cds.Format);
                                writer.Write("{0};", cds.Server);
                                writer.Write("{0};", cds.Md);
                                writer.Write("{0};", cds.Fd);
                                writer.Write("{0};", cds.Indexator);
                                writer.WriteLine();
                            }
                        }
                    }
                    if (dialog.FilterIndex == 2)
                    {
                        // FileMode.Create replaces any existing file.
                        Package package = Package.Open(dialog.FileName, FileMode.Create);
                        XpsDocument document = new XpsDocument(package);
                        XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(document);

                        double height = this.lvChannels.Height;
                        // NaN makes the height automatic, so the list view grows to show every row
                        // instead of clipping to its set height. UpdateLayout applies this before
                        // the visual is written.
                        this.lvChannels.Height = double.NaN;
                        this.lvChannels.UpdateLayout();
                        try
                        {
                            writer.Write(this.lvChannels);
                        }
                        finally
                        {
                            // Runs even if writing fails, so the dialog always gets its original
                            // height back.
                            this.lvChannels.Height = height;
                            this.lvChannels.UpdateLayout();
                        }

                        // The XPS document is closed before the package that contains it.
                        document.Close();
                        package.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any export failure, CSV or XPS, is logged and reported to the user, and the
                    // dialog stays open.
                    CommonConfig.CommonConfigLogger.LogException(ex, "Ошибка экспорта.");
                    MessageBox.Show(Strings.Configurator.CheckChannelsStatesForm.ExportError, Strings.Configurator.CheckChannelsStatesForm.ExportErrorTtitle,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
    }
}
