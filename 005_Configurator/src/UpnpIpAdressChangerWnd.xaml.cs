/*
 * Finds servers on the network over UPnP and lets the user read and change the network adapter
 * settings of a chosen server. Discovery callbacks keep two parallel lists in step: serversList
 * holds the service proxies and upnpServersList holds the rows bound to the list box, so one index
 * picks the same server in both. Choosing a row authenticates and fetches a serialized adapter
 * packet with Sync_get1, which UpdateNetworkAdaptersTab caches and lists. The two combo box
 * handlers then fill the text boxes from the chosen adapter. Applying copies the adapter, writes
 * the edited values into the copy, and sends it with Sync_set1. Each remote call counts as
 * successful only when its error buffer decodes to "true".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.Upnp;
using Configurator;
using CommonTools.Logging;
using Intel.UPNP;
using ServerFinderControl;
using UpnpStrings = Localization.Strings.Configurator.UpnpIpAdressChangerWnd;

using Container = Gardalor.GUI.Authentication.Container;

namespace Configurator
{
    public partial class UpnpIpAdressChangerWnd : 
                         IContainer, ILoginHost
    {
        /// <summary>
        /// Discovery source whose add and remove events drive both server lists.
        /// </summary>
        ZenraRioDiscovery zenraRioDiscovery;
        /// <summary>
        /// Service proxies, kept index-aligned with upnpServersList; index i in one list and row i
        /// in the list box are the same server.
        /// </summary>
        List<CpZenraRio> serversList;
        /// <summary>
        /// Last fetched packet that has at least one adapter, or null. Every adapter handler checks
        /// it before indexing into it.
        /// </summary>
        NetworkAdaptersGetPacket currentNetworkPacket;
        /// <summary>
        /// Credentials used for every remote call. They start at fixed defaults and are passed by
        /// ref to Authenticate, which may replace them.
        /// </summary>
        LoginCredentials _credentials;
        /// <summary>
        /// Display rows bound to upnpServersListBox; added and removed only together with
        /// serversList.
        /// </summary>
        ObservableCollection<ServerInfoItem> upnpServersList;

        /// <summary>
        /// Sets up state before InitializeComponent, then starts discovery. Only a
        /// NullReferenceException during startup is caught and logged, and in that case the list
        /// box is not given its ItemsSource.
        /// </summary>
        public UpnpIpAdressChangerWnd()
        {
            serversList = new List<CpZenraRio>();
            _credentials = new LoginCredentials
                    {
                        Port = 8080,
                        UserName = "root",
                        Password = "",
                        Address = "127.0.0.1"
                    };
            upnpServersList = new ObservableCollection<ServerInfoItem>();

            InitializeComponent();

            // Start the Discovery object.
            try
            {
                zenraRioDiscovery = new ZenraRioDiscovery();
                zenraRioDiscovery.OnAddedDevice += zenraRioDiscovery_OnAddedDevice;
                zenraRioDiscovery.OnRemovedDevice += zenraRioDiscovery_OnRemovedDevice;
                zenraRioDiscovery.Start();

                // The binding is attached after Start, inside the try, so a failed start leaves
                // the list box unbound.
                upnpServersListBox.ItemsSource = upnpServersList;
            }
            catch (NullReferenceException err)
            {
                Logger.Error(err.Message + " : " + err.StackTrace);
            }
        }

        public event WindowFocusLossHandler IssueHasBeenDetected;
        public event WindowFocusLossHandler IssueHasBeenResolvedItself;

        /// <summary>
        /// Event handler, when a service has been added.
        /// a new CALLEVEL Gorizont Server object is created for the new service.
        /// and then add it to the server list on the lift side.
        /// </summary>
        /// <param name="sender">ZenraRioDiscovery object</param>
        /// <param name="dev">Intel's UPNPDevice object</param>
        private void zenraRioDiscovery_OnAddedDevice(ZenraRioDiscovery sender, UPnPDevice dev)
        {
            try
            {
                // Wraps the first service of the device that matches SERVICE_NAME. If the device
                // has none, the indexing throws and the outer catch logs it.
                CpZenraRio server = new CpZenraRio(dev.GetServices(CpZenraRio.SERVICE_NAME)[0]);

                if (server != null && server.GetUPnPService() != null && server.GetUPnPService().ParentDevice != null)
                {
                    // Both lists back UI state, so the paired additions are done through
                    // InvokeIfRequired. The inner try catches failures that happen inside the
                    // callback.
                    GUIcommon.InvokeIfRequired(() =>
                    {
                        try
                        {
                            // Adding to both lists in the same step keeps their indexes aligned. A
                            // failure between the two adds would break that alignment.
                            serversList.Add(server);

                            // The row is filled from the device description: IP from the remote
                            // endpoint, version from the model number, edition from the model
                            // name, and port and status from custom fields under "root".
                            upnpServersList.Add(new ServerInfoItem
                            {
                                Ip = server.GetUPnPService().ParentDevice.RemoteEndPoint.Address.ToString(),
                                Version = server.GetUPnPService().ParentDevice.ModelNumber,
                                Edition = server.GetUPnPService().ParentDevice.ModelName,
                                ServPort = server.GetUPnPService().ParentDevice.GetCustomFieldFromDescription("ServPort", "root"),
                                ServStatus = server.GetUPnPService().ParentDevice.GetCustomFieldFromDescription("ServStatus", "root")
                            });
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        /// <summary>
        ///  Event handler, when a service has been removed.
        ///  a new CALLEVEL Gorizont Server object is created for the new service.
        ///  and then remove it to the server list on the lift side.
        /// </summary>
        /// <param name="sender">ZenraRioDiscovery object</param>
        /// <param name="dev">Intel's UPNPDevice object</param>
        private void zenraRioDiscovery_OnRemovedDevice(ZenraRioDiscovery sender, UPnPDevice dev)
        {
            try
            {
                // A proxy is built here only so the departed device's UniqueDeviceName can be read
                // and compared.
                CpZenraRio server = new CpZenraRio(dev.GetServices(CpZenraRio.SERVICE_NAME)[0]);

                if (server != null && server.GetUPnPService() != null && server.GetUPnPService().ParentDevice != null)
                {
                    GUIcommon.InvokeIfRequired(() =>
                    {
                        try
                        {
                            CpZenraRio serverToRemove = null;
                            // Scans every known server and keeps the last one whose unique device
                            // name matches. Entries with a missing service or parent device are
                            // skipped.
                            foreach (CpZenraRio item in serversList)
                            {
                                if (item != null && item.GetUPnPService() != null && item.GetUPnPService().ParentDevice != null)
                                {
                                    if (item.GetUPnPService().ParentDevice.UniqueDeviceName == server.GetUPnPService().ParentDevice.UniqueDeviceName)
                                    {
                                        serverToRemove = item;
                                    }
                                }
                            }

                            if (serverToRemove != null)
                            {
                                // Removing at the same index from both lists keeps them aligned.
                                // For example, if the match is at index 2, row 2 of the list box
                                // disappears with it.
                                int serverIndex = serversList.IndexOf(serverToRemove);
                                if (serverIndex >= 0)
                                {
                                    serversList.RemoveAt(serverIndex);
                                    upnpServersList.RemoveAt(serverIndex);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        /// <summary>
        /// Event handler, when another server has been selected in the server combo box.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event object</param>
        private void serversListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Event handler, when another server has been selected in the upnpServerList.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event object</param>
        private void upnpServersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears the adapter tab first, so an empty or failed selection never leaves the
            // previous server's settings on screen.
            UpdateTab(null);

            if (upnpServersListBox != null)
            {
                if (upnpServersListBox.SelectedIndex >= 0)
                {
                    // SelectedIndex is used directly to index serversList, which relies on the two
                    // lists being aligned.
                    if (serversList.Count > upnpServersListBox.SelectedIndex)
                    {
                        var am = AuthenticationServiceFactory.Create();
                        var ctx = new Context(_credentials.UserName, _credentials.Password, false, false);
                        // Authentication runs on every selection, including refreshes. If it
                        // fails, the method returns and the tab stays cleared.
                        if (!am.Authenticate(this, this, ctx, ref _credentials))
                        {
                            return;
                        }
                        
                        CpZenraRio currentItem = serversList[upnpServersListBox.SelectedIndex];
                        UpdateTab(currentItem);
                    }
               }
            }
        }

        /// <summary>
        /// Checks credentials by calling Sync_get1 on the currently selected server. Any answer
        /// other than "true" shows the returned text and clears the list selection. The fetched
        /// packet is discarded.
        /// </summary>
        public bool TryAuthorize(LoginCredentials credentials)
        {
            byte[] error;
            byte[] packBytes;
            serversList[upnpServersListBox.SelectedIndex].Sync_get1(credentials.UserName, credentials.Password, out packBytes, out error);

            // if setting IP Adress successeded
            if (error != null && (new UTF8Encoding(true).GetString(error) == "true"))
            {
                return true;
            }
            GUIcommon.ShowInfo(this, UpnpStrings.IPAdressGettingError + " " + (error == null ? "" : new UTF8Encoding(true).GetString(error)));
            upnpServersListBox.SelectedIndex = -1;

            return false;
        }

        /// <summary>
        /// Event handler, when clicking on the refresh button in the UPnP Network Tab
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event object</param>
        private void NetworkRefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // A refresh re-runs the selection handler with null event arguments. This
            // authenticates and fetches the adapter packet again for the same row.
            upnpServersListBox_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Fetches and shows the adapter packet for one server; a null argument only clears the
        /// tab. The wait cursor is restored in finally, even when the call throws.
        /// </summary>
        private void UpdateTab(CpZenraRio zenraRio)
        {
            UpdateNetworkAdaptersTab(null);

            if (zenraRio != null)
            {
                byte[] packBytes = null;
                NetworkAdaptersGetPacket networkPacket = null;

                this.Cursor = System.Windows.Input.Cursors.Wait;
                try
                {
                    byte[] error = null;
                    zenraRio.Sync_get1(_credentials.UserName, _credentials.Password, out packBytes, out error);

                    // A packet is deserialized only when the call reports "true" and also returned
                    // bytes. Otherwise networkPacket stays null.
                    if (error != null && (new UTF8Encoding(true).GetString(error) == "true"))
                    {
                        if (packBytes != null)
                        {
                            networkPacket = NetworkAdaptersGetPacket.Deserialize(packBytes);
                        }
                    }
                    else
                    {
                        GUIcommon.ShowInfo(this, UpnpStrings.IPAdressGettingError + " " + (error == null ? "" : new UTF8Encoding(true).GetString(error)));
                        upnpServersListBox.SelectedIndex = -1;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Upnp. Ошибка при приеме инфы об сетевых адаптерах.");
                    upnpServersListBox.SelectedIndex = -1;
                }
                finally
                {
                    this.Cursor = null;
                }

                // Any outcome without a packet (error reply, exception or missing bytes) ends with
                // the list selection cleared, so no row looks loaded.
                if (networkPacket != null)
                {
                    UpdateNetworkAdaptersTab(networkPacket);
                }
                else
                {
                    upnpServersListBox.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Caches the packet only if it holds at least one adapter, and enables the panel to match.
        /// It then rebuilds the interface combo box from the cached packet.
        /// </summary>
        private void UpdateNetworkAdaptersTab(NetworkAdaptersGetPacket networkPacket)
        {
            if (networkPacket != null && networkPacket.Adapters != null && networkPacket.Adapters.Count > 0)
            {
                NetworkPanel.IsEnabled = true;
                currentNetworkPacket = networkPacket;
            }
            else
            {
                currentNetworkPacket = null;
                NetworkPanel.IsEnabled = false;
            }


            networkInterfaceComboBox.Items.Clear();
            if (currentNetworkPacket != null && currentNetworkPacket.Adapters != null && currentNetworkPacket.Adapters.Count > 0)
            {
                // Items are added in packet order as "Description (ServiceName)", so combo index i
                // is adapter i. With two adapters the items are 0 and 1, and index 0 is selected.
                foreach (var item in currentNetworkPacket.Adapters)
                {
                    networkInterfaceComboBox.Items.Add(item.Description + " (" + item.ServiceName + ")");
                }
                networkInterfaceComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Event handler, when another server has been selected in the network interface card combo box.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event object</param>
        private void networkInterfaceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The bounds check keeps the combo index valid for the cached adapters. Anything else
            // clears both combo boxes.
            if (currentNetworkPacket != null && currentNetworkPacket.Adapters != null && currentNetworkPacket.Adapters.Count > 0
                && networkInterfaceComboBox.SelectedIndex >= 0 && networkInterfaceComboBox.SelectedIndex < currentNetworkPacket.Adapters.Count)
            {
                var currentAdapter = currentNetworkPacket.Adapters[networkInterfaceComboBox.SelectedIndex];
                // Resetting to -1 first makes the following assignment a real change even when the
                // new adapter uses the same method as the previous one. That way the method
                // handler refills the text boxes.
                modifyMethdComboBox.SelectedIndex = -1;
                // Index 0 means DHCP and index 1 means manual. Any IsDhcpEnabled value other than
                // true selects manual.
                if (currentAdapter.IsDhcpEnabled == true)
                {
                    modifyMethdComboBox.SelectedIndex = 0;
                }
                else
                {
                    modifyMethdComboBox.SelectedIndex = 1;
                }
            }
            else
            {
                networkInterfaceComboBox.SelectedIndex = -1;
                modifyMethdComboBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Event handler, when another server has been selected in the network modify method combo box.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event object</param>
        private void modifyMethdComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (currentNetworkPacket != null && currentNetworkPacket.Adapters != null && currentNetworkPacket.Adapters.Count > 0
                && networkInterfaceComboBox.SelectedIndex >= 0 && networkInterfaceComboBox.SelectedIndex < currentNetworkPacket.Adapters.Count
                && modifyMethdComboBox.SelectedIndex >= 0)
            {
                var currentAdapter = currentNetworkPacket.Adapters[networkInterfaceComboBox.SelectedIndex];

                // With DHCP (index 0) the configured-value boxes are read-only. Manual mode (index
                // 1) makes them editable.
                if (modifyMethdComboBox.SelectedIndex == 0)
                {
                    ConfIpTextBox.IsEnabled = false;
                    ConfMaskTextBox.IsEnabled = false;
                    ConfDefGatewayTextBox.IsEnabled = false;
                    ConfDnsAdressTextBox.IsEnabled = false;
                }
                else
                {
                    ConfIpTextBox.IsEnabled = true;
                    ConfMaskTextBox.IsEnabled = true;
                    ConfDefGatewayTextBox.IsEnabled = true;
                    ConfDnsAdressTextBox.IsEnabled = true;
                }

                // The Conf* boxes show the adapter's configured values, and the boxes below show
                // its current values. Only the first element of each array is shown, and a null or
                // empty array gives an empty box.
                if (currentAdapter.ConfIpAddresses != null && currentAdapter.ConfIpAddresses.Length > 0)
                {
                    ConfIpTextBox.Text = currentAdapter.ConfIpAddresses[0];
                }
                else
                {
                    ConfIpTextBox.Text = "";
                }

                if (currentAdapter.ConfIpSubnets != null && currentAdapter.ConfIpSubnets.Length > 0)
                {
                    ConfMaskTextBox.Text = currentAdapter.ConfIpSubnets[0];
                }
                else
                {
                    ConfMaskTextBox.Text = "";
                }

                if (currentAdapter.ConfDefaultIpGateways != null && currentAdapter.ConfDefaultIpGateways.Length > 0)
                {
                    ConfDefGatewayTextBox.Text = currentAdapter.ConfDefaultIpGateways[0];
                }
                else
                {
                    ConfDefGatewayTextBox.Text = "";
                }

                if (currentAdapter.ConfDnsServers != null && currentAdapter.ConfDnsServers.Length > 0)
                {
                    ConfDnsAdressTextBox.Text = currentAdapter.ConfDnsServers[0];
                }
                else
                {
                    ConfDnsAdressTextBox.Text = "";
                }


                if (currentAdapter.IpAddresses != null && currentAdapter.IpAddresses.Length > 0)
                {
                    IpTextBox.Text = currentAdapter.IpAddresses[0];
                }
                else
                {
                    IpTextBox.Text = "";
                }

                if (currentAdapter.IpSubnets != null && currentAdapter.IpSubnets.Length > 0)
                {
                    MaskTextBox.Text = currentAdapter.IpSubnets[0];
                }
                else
                {
                    MaskTextBox.Text = "";
                }

                if (currentAdapter.DefaultIpGateways != null && currentAdapter.DefaultIpGateways.Length > 0)
                {
                    DefGatewayTextBox.Text = currentAdapter.DefaultIpGateways[0];
                }
                else
                {
                    DefGatewayTextBox.Text = "";
                }

                if (currentAdapter.DnsServers != null && currentAdapter.DnsServers.Length > 0)
                {
                    DnsAdressTextBox.Text = currentAdapter.DnsServers[0];
                }
                else
                {
                    DnsAdressTextBox.Text = "";
                }

                if (currentAdapter.MacAddress != null && currentAdapter.MacAddress.Length > 0)
                {
                    MacAdressTextBox.Text = currentAdapter.MacAddress;
                }
                else
                {
                    MacAdressTextBox.Text = "";
                }
            }
            else
            {
                // If there is no valid adapter or method, every box and the method choice are
                // cleared, so no values from an earlier adapter remain.
                modifyMethdComboBox.SelectedIndex = -1;

                ConfIpTextBox.Text = "";
                ConfMaskTextBox.Text = "";
                ConfDefGatewayTextBox.Text = "";
                ConfDnsAdressTextBox.Text = "";

                IpTextBox.Text = "";
                MaskTextBox.Text = "";
                DefGatewayTextBox.Text = "";
                DnsAdressTextBox.Text = "";
                MacAdressTextBox.Text = "";
            }
        }

        /// <summary>
        /// Sends the edited settings of the chosen adapter to the selected server. It acts only
        /// under the same guard as the method handler.
        /// </summary>
        private void ApplyNetworkBtn_Click(object sender, RoutedEventArgs e)
        {
            byte[] error = null;

            if (currentNetworkPacket != null && currentNetworkPacket.Adapters != null && currentNetworkPacket.Adapters.Count > 0
                        && networkInterfaceComboBox.SelectedIndex >= 0 && networkInterfaceComboBox.SelectedIndex < currentNetworkPacket.Adapters.Count
                        && modifyMethdComboBox.SelectedIndex >= 0)
            {
                bool isParamsApplied = false;

                this.Cursor = System.Windows.Input.Cursors.Wait;
                try
                {
                    // The server is looked up by the list box index. An out-of-range index throws
                    // into the catch below, which leads to the generic error message.
                    CpZenraRio currentItem = serversList[upnpServersListBox.SelectedIndex];
                    NetworkAdapterInfo currentAdapter = currentNetworkPacket.Adapters[networkInterfaceComboBox.SelectedIndex];

                    // Edits are made on a deep copy, so a rejected entry or a failed send leaves
                    // the cached packet, and the values shown from it, unchanged.
                    currentAdapter = Utils.DeepClone(currentAdapter);

                    if (modifyMethdComboBox.SelectedIndex == 0)
                    {
                        // For DHCP only the flag changes, and the adapter's address arrays are
                        // sent as fetched.
                        currentAdapter.IsDhcpEnabled = true;
                    }
                    else
                    {
                        currentAdapter.IsDhcpEnabled = false;

                        bool validate = true;
                        IPAddress tmpIpAddress = null;

                        // IP Adress
                        if (!validate || IPAddress.TryParse(ConfIpTextBox.Text.Trim(), out tmpIpAddress))
                        {
                            // Only element 0 is replaced, so any further addresses the adapter had
                            // are kept. A null or empty array becomes a one-element array.
                            if (currentAdapter.ConfIpAddresses != null && currentAdapter.ConfIpAddresses.Length > 0)
                            {
                                currentAdapter.ConfIpAddresses[0] = ConfIpTextBox.Text.Trim();
                            }
                            else
                            {
                                currentAdapter.ConfIpAddresses = new string[] { ConfIpTextBox.Text.Trim() };
                            }
                        }
                        else
                        {
                            GUIcommon.ShowInfo(this, UpnpStrings.WrongIpAdressEntered);
                            return;
                        }

                        // Mask
                        if (!validate || IPAddress.TryParse(ConfMaskTextBox.Text.Trim(), out tmpIpAddress))
                        {
                            if (currentAdapter.ConfIpSubnets != null && currentAdapter.ConfIpSubnets.Length > 0)
                            {
                                currentAdapter.ConfIpSubnets[0] = ConfMaskTextBox.Text.Trim();
                            }
                            else
                            {
                                currentAdapter.ConfIpSubnets = new string[] { ConfMaskTextBox.Text.Trim() };
                            }
                        }
                        else
                        {
                            GUIcommon.ShowInfo(this, UpnpStrings.WrongMaskEntered);
                            return;
                        }

                        // Default Gateway
                        if (!validate || IPAddress.TryParse(ConfDefGatewayTextBox.Text.Trim(), out tmpIpAddress))
                        {
                            if (currentAdapter.ConfDefaultIpGateways != null && currentAdapter.ConfDefaultIpGateways.Length > 0)
                            {
                                currentAdapter.ConfDefaultIpGateways[0] = ConfDefGatewayTextBox.Text.Trim();
                            }
                            else
                            {
                                currentAdapter.ConfDefaultIpGateways = new string[] { ConfDefGatewayTextBox.Text.Trim() };
                            }
                        }
                        else
                        {
                            GUIcommon.ShowInfo(this, UpnpStrings.WrongGatewayEntered);
                            return;
                        }

                        // DNS Adress
                        if (currentAdapter.ConfDnsServers != null && currentAdapter.ConfDnsServers.Length > 0)
                        {
                            currentAdapter.ConfDnsServers[0] = ConfDnsAdressTextBox.Text.Trim();
                        }
                        else
                        {
                            currentAdapter.ConfDnsServers = new string[] { ConfDnsAdressTextBox.Text.Trim() };
                        }
                    }

                    // The set packet carries the edited adapter together with the current
                    // credentials, and is serialized before sending.
                    NetworkAdaptersSetPacket pack = new NetworkAdaptersSetPacket(currentAdapter, _credentials.UserName, _credentials.Password);
                    byte[] packBytes = pack.Serialize();

                    // The server writes its reply into error. As with reads, only a reply decoding
                    // to "true" counts as applied.
                    currentItem.Sync_set1(packBytes, ref error);

                    // if setting IP Adress successeded
                    if (error != null && (new UTF8Encoding(true).GetString(error) == "true"))
                    {
                        isParamsApplied = true;
                    }
                    else
                    {
                        GUIcommon.ShowInfo(this, UpnpStrings.IPAdressGettingError + " " + (error == null ? "" : new UTF8Encoding(true).GetString(error)));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Upnp. Ошибка при приеме инфы об сетевых адаптерах.");
                }
                finally
                {
                    this.Cursor = null;
                }

                // Validation failures have already returned, so this final message appears only
                // after a send was attempted. After a failed reply the user sees the returned text
                // and then this general error.
                if (isParamsApplied)
                {
                    GUIcommon.ShowInfo(this, UpnpStrings.NetworkSettingsChanged);
                }
                else
                {
                    GUIcommon.ShowInfo(this, UpnpStrings.NetworkSettingsChangeError);
                }
            }
        }
    }
}
