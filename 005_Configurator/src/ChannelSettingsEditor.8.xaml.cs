using System;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Aspects;
using Gardalor.Config;
using Gardalor.Config.AccessModes;
using Gardalor.Config.Interface;
using Gardalor.Config.Systems;
using Gardalor.DeviceManager;
using Gardalor.GUI;
using Gardalor.GUI.BalloonTips;
using Gardalor.GUI.NetworkPortsSetup;
using Gardalor.GUI.NetworkPortsSetup.Model;
using Gardalor.GUI.SettingsEditor;
using Gardalor.Localization;
using Gardalor.Log;
using Gardalor.NetworkServerSideTasks;
using Gardalor.NetworkServerSideTasks.Interface;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Video.GardalorConnection;
using AlarWPFNavigationDialog;
using Configurator.Diagnostic.ConnectionStatus;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.Diagnostic.StatisticCollector.Collector;
using Configurator.Diagnostic.StatisticCollector.View;
using Configurator.Windows;

// ReSharper disable once CheckNamespace
namespace Configurator
{
    /// <summary>
    ///     Interaction logic for ChannelSettingsEditor.xaml
    /// </summary>
    internal partial class ChannelSettingsEditor : UserControl, IStorable, IDisposable,
        INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider, IPingSenderFactory
    {
        /// <summary>
        /// Absolute path of the file under the application data directory whose name switches off
        /// configuration warnings; built once when the class is first used.
        /// </summary>
        private static readonly string DisableConfiguratorWarningsFilePath = System.IO.Path.Combine(
            AppPaths.GetDataDirectory(),
            "DisableConfiguratorWarnings");

        private void LoadMotionDetectorZones()
        {
            // Without a channel definition there are no zones to load, so the list is left
            // unchanged.
            if (_chDef == null)
            {
                return;
            }

            try
            {
                // Copying into an ObservableCollection lets the list box follow later additions
                // and removals without touching the channel definition's own collection.
                _zones = new ObservableCollection<MDZoneDef>(_chDef.Zones);
                LbZones.ItemsSource = _zones;
                // Index 0 selects the first zone; with no zones there is nothing to select and the
                // list stays empty.
                LbZones.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "dfssdfsdfsdf");
            }
        }
    }
}
