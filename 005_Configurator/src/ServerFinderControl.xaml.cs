/*
 * Finds servers on the network through ZenraRioDiscovery and lists them in a WPF list view for the
 * user to pick one. StartSearch records this machine's unicast addresses, clears both lists and
 * subscribes to the discovery's add and remove events. StopSearch unsubscribes and drops the
 * discovery object, and Dispose calls it. Each added device becomes a ServerInfoItem row, with its
 * CpZenraRio kept at the same index in a parallel list; a removal finds the row by unique device
 * name. Both lists change only under upnpLock, and a selected row is passed out through
 * SelectedItemChanged.
 */
using Gardalor;
using Gardalor.GUI;
using Gardalor.Upnp;
using Intel.UPNP;
using Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Controls;

namespace Configurator
{
    /// <summary>
    /// ServerFinderControl.xaml
    /// </summary>
    public partial class ServerFinderControl : UserControl, IDisposable
    {
        /// <summary>
        /// One row of the server list, filled from the device description when the device is added;
        /// all values are kept as strings.
        /// </summary>
        public class ServerInfoItem
        {
            public string Ip { get; set; }

            public string Edition { get; set; }

            public string Version { get; set; }

            private string servPort;
            /// <summary>
            /// порт по которому доступен сервис
            /// </summary>
            public string ServPort { get { return servPort; } set { servPort = value; } }

            private string servStatus;
            /// <summary>
            /// статус
            /// </summary>
            public string ServStatus { get { return servStatus; } set { servStatus = value; } }

            /// <summary>
            /// Maps the four known status codes to localized text by exact, case-sensitive
            /// comparison; a null or any other code falls through to the empty string.
            /// </summary>
            public string ServStatusLocalized
            {
                get
                {
                    if (servStatus == "OK")
                    {
                        return Strings.Configurator.ServersConfigEditor.UpnpStatusActive;
                    }
                    else if (servStatus == "IncorrectConfig")
                    {
                        return Strings.Configurator.ServersConfigEditor.UpnpStatusIncorrectConfig;
                    }
                    else if (servStatus == "LicenceError")
                    {
                        return Strings.Configurator.ServersConfigEditor.UpnpStatusLicenceError;
                    }
                    else if (servStatus == "NotConfigured")
                    {
                        return Strings.Configurator.ServersConfigEditor.UpnpNotConfigured;
                    }

                    return "";
                }
            }
        }

        /// <summary>
        /// Non-null only between StartSearch and StopSearch; StartSearch uses this to refuse a
        /// second start.
        /// </summary>
        private ZenraRioDiscovery zenraRioDiscovery;

        /// <summary>
        /// Guards the two server lists and the selection handler, so adds, removals and selection
        /// reads do not interleave.
        /// </summary>
        private object upnpLock = new object();

        /// <summary>
        /// Index-aligned with upnpServersList: entry i here is the CpZenraRio for row i there,
        /// which is why removal deletes the same index from both.
        /// </summary>
        private List<CpZenraRio> serversList = new List<CpZenraRio>();
        /// <summary>
        /// Address strings of this machine's interfaces, used to tell whether a discovered device
        /// is local.
        /// </summary>
        private List<string> localAddresses = new List<string>();

        private ObservableCollection<ServerInfoItem> upnpServersList = new ObservableCollection<ServerInfoItem>();

        /// <summary>
        /// Событие происходит когда меняется выбор сервера(текущий сервер)
        /// </summary>
        public event EventHandler<EventArg<ServerInfoItem>> SelectedItemChanged;

        public ServerFinderControl()
        {
            InitializeComponent();

            // Binding the observable collection lets rows added or removed later show up in the
            // list view without a manual refresh.
            lvUpnpServers.ItemsSource = upnpServersList;
        }

        /// <summary>
        /// Runs only if Dispose was never called; any exception is reported rather than thrown from
        /// the finalizer thread.
        /// </summary>
        ~ServerFinderControl()
        {
            try
            {
                Dispose();
            }
            catch (Exception exc)
            {
                this.ProcessingException(exc, "~ServerFinderControl");
            }
        }

        public void Dispose()
        {
            StopSearch();
            // After StopSearch has run here, the finalizer has nothing left to do, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds a CpZenraRio from the device's first service of that name and adds a row only
        /// when the service and its parent device are present.
        /// </summary>
        void zenraRioDiscovery_OnAddedDevice(ZenraRioDiscovery sender, UPnPDevice dev)
        {
            try
            {
                // If the device has no such service, indexing the empty result throws and the
                // outer catch reports it.
                UPnPService srv = dev.GetServices(CpZenraRio.SERVICE_NAME)[0];
                CpZenraRio server = new CpZenraRio(srv);
                if (server.GetUPnPService() != null && server.GetUPnPService().ParentDevice != null)
                {
                    this.InvokeIfRequired(() =>
                    {
                        // The lambda has its own try, so failures inside it are reported even if
                        // it runs apart from this call.
                        try
                        {
                            lock (upnpLock)
                            {
                                bool isLocalhost = !string.IsNullOrEmpty(dev.RemoteEndPoint.Address.ToString()) && localAddresses.Contains(dev.RemoteEndPoint.Address.ToString().ToLowerInvariant());

                                // A local device is shown as the loopback address instead of its
                                // network address.
                                string ip = isLocalhost ? "127.0.0.1" : dev.RemoteEndPoint.Address.ToString();
                                // Rows are unique by shown IP: a second announcement from the same
                                // address is ignored and neither list changes, keeping them
                                // aligned.
                                if (upnpServersList.Any(s => s.Ip.Equals(ip)))
                                {
                                    return;
                                }

                                // Both lists get their entry together so indexes stay matched.
                                serversList.Add(server);
                                upnpServersList.Add(new ServerInfoItem()
                                {
                                    Ip = ip,
                                    Version = dev.ModelNumber,
                                    Edition = dev.ModelName,
                                    ServPort = dev.GetCustomFieldFromDescription("ServPort", "root"),
                                    ServStatus = dev.GetCustomFieldFromDescription("ServStatus", "root")
                                });

                                // The local server, when found, becomes the selected row; the last
                                // local one added wins.
                                if (isLocalhost)
                                {
                                    lvUpnpServers.SelectedIndex = upnpServersList.Count - 1;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            this.ProcessingException(exc, "");
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                this.ProcessingException(exc, "");
            }
        }

        /// <summary>
        /// Finds the stored entry with the same unique device name as the departing device and
        /// deletes it, with its row, at the shared index.
        /// </summary>
        void zenraRioDiscovery_OnRemovedDevice(ZenraRioDiscovery sender, UPnPDevice dev)
        {
            try
            {
                CpZenraRio server = new CpZenraRio(dev.GetServices(CpZenraRio.SERVICE_NAME)[0]);
                if (server != null && server.GetUPnPService() != null && server.GetUPnPService().ParentDevice != null)
                {
                    this.InvokeIfRequired(() =>
                    {
                        try
                        {
                            lock (upnpLock)
                            {
                                CpZenraRio nextServer = null;
                                // The loop does not stop at a match, so if several entries share a
                                // name the last one is removed.
                                foreach(CpZenraRio cs in serversList)
                                {
                                    if(cs != null && cs.GetUPnPService() != null && cs.GetUPnPService().ParentDevice != null &&
                                        cs.GetUPnPService().ParentDevice.UniqueDeviceName == server.GetUPnPService().ParentDevice.UniqueDeviceName)
                                    {
                                        nextServer = cs;
                                    }
                                }

                                if (nextServer != null)
                                {
                                    // The index in serversList is also used for upnpServersList,
                                    // relying on the two lists being aligned.
                                    int fi = serversList.IndexOf(nextServer);
                                    if (fi >= 0)
                                    {
                                        serversList.RemoveAt(fi);
                                        upnpServersList.RemoveAt(fi);
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            this.ProcessingException(exc, "");
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                this.ProcessingException(exc, "");
            }
        }

        /// <summary>
        /// Raises SelectedItemChanged only for a non-null selection, so clearing the selection is
        /// not reported.
        /// </summary>
        private void upnpServersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lock (upnpLock)
            {
                try
                {
                    if (lvUpnpServers.SelectedItem != null)
                    {
                        SelectedItemChanged?.Invoke(this, new EventArg<ServerInfoItem>(lvUpnpServers.SelectedItem as ServerInfoItem));
                    }
                }
                catch (Exception exc)
                {
                    this.ProcessingException(exc, "");
                }
            }
        }

        /// <summary>
        /// Does nothing if a search is already running; call StopSearch first to restart.
        /// </summary>
        public void StartSearch()
        {
            if (zenraRioDiscovery != null)
            {
                return;
            }

            try
            {
                // Rebuilt on each start; if enumeration fails partway, the error is reported and
                // the search still starts with the addresses gathered so far.
                localAddresses.Clear();
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (System.Net.NetworkInformation.IPAddressInformation ipi in ni.GetIPProperties().UnicastAddresses)
                    {
                        localAddresses.Add(ipi.Address.ToString());
                    }
                }
            }
            catch (Exception exc)
            {
                this.ProcessingException(exc, string.Empty);
            }

            // Rows from any earlier search are cleared before new devices arrive.
            serversList.Clear();
            upnpServersList.Clear();

            zenraRioDiscovery = new ZenraRioDiscovery();
            // Handlers are attached before Start so devices reported once it runs reach them.
            zenraRioDiscovery.OnAddedDevice += zenraRioDiscovery_OnAddedDevice;
            zenraRioDiscovery.OnRemovedDevice += zenraRioDiscovery_OnRemovedDevice;
            zenraRioDiscovery.Start();
        }

        /// <summary>
        /// Detaches both handlers and clears the field so later device events no longer touch the
        /// lists and StartSearch can run again; the discovery object itself is not called.
        /// </summary>
        public void StopSearch()
        {
            ZenraRioDiscovery d = this.zenraRioDiscovery;
            if (d != null)
            {
                d.OnAddedDevice -= zenraRioDiscovery_OnAddedDevice;
                d.OnRemovedDevice -= zenraRioDiscovery_OnRemovedDevice;
                zenraRioDiscovery = null;
            }
        }
    }
}
