/*
 * When a combo box's drop-down opens, shows PopupUnsupportedCameraHelp next to the open list, as
 * wide as that list, and picks a vertical offset that keeps it within the primary screen's height.
 * The handler waits briefly, then finds the combo box's own Popup, measures the list inside it,
 * and places the help relative to the combo box.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Gardalor.Analysis;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.ClientServer;
using System.Windows.Media.Animation;
using Configurator.Diagnostic;
using Microsoft.Win32;
using System.Xml.Serialization;
using Configurator.Diagnostic.StatisticCollector;
using System.Collections.Concurrent;
using CommonTools.Indexator;

namespace Configurator
{
    /// <summary>
    /// Редактор настроек каналов конфигутора.
    /// </summary>
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    [SuppressMessage("ReSharper", "CanBeReplacedWithTryCastAndCheckForNull")]
    internal partial class ChannelSettingsEditor : UserControl, IMessagesController, IDisposable, INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider, IPingSenderFactory
    {
        private struct CamPosition
        {
            public CamerasPositions Cps;
            public string Name;
        }

        private async void cbCamera_DropDownOpened(object sender, EventArgs e)
        {
            // Waits 100 ms so the drop-down has opened and been laid out before its size is read.
            await Task.Delay(100);
            
            GUIcommon.InvokeIfRequired(() =>
            {
                ComboBox cb = (ComboBox)sender;
                
                // https://ru.stackoverflow.com/questions/1108164/Как-получить-размер-событый-выпадающего-combobox

               Point p = cb.PointToScreen(new Point(0, 0));

                Popup popup = (Popup)GUIcommon.FindChild(cb, type: typeof(Popup));
                // If the combo box has no internal Popup there is nothing to measure, so no help
                // is shown.
                if (popup == null)
                {
                    return;
                }

                FrameworkElement element = (FrameworkElement)popup.Child;

                PopupUnsupportedCameraHelp.Width = element.ActualWidth;
                // With Bottom placement the help's top edge sits at the combo box's bottom edge,
                // and VerticalOffset moves it from there.
                PopupUnsupportedCameraHelp.Placement = PlacementMode.Bottom;
                PopupUnsupportedCameraHelp.PlacementTarget = cb;

                // The help is opened before its height is read, so its content has a size to
                // measure.
                PopupUnsupportedCameraHelp.IsOpen = true;
                double popupUnsupportedCameraHelpHeight = ((FrameworkElement)PopupUnsupportedCameraHelp.Child).ActualHeight;
                // This is the screen Y where the list would end if it opened downward.
                double popupUnsupportedCameraHelpBottom = p.Y + cb.ActualHeight + element.ActualHeight;
                // The list does not fit below the combo box, so it opened above it, and the help
                // goes above the list. Example: a combo box at Y 1000 that is 20 high, a list 200
                // high, help 60 high and a 1080 screen give a bottom of 1220 and an offset of
                // -280.
                if (popupUnsupportedCameraHelpBottom > SystemParameters.PrimaryScreenHeight)
                {
                    double gap = cb.ActualHeight + element.ActualHeight + popupUnsupportedCameraHelpHeight;
                    PopupUnsupportedCameraHelp.VerticalOffset = -gap;
                }
                else if (popupUnsupportedCameraHelpBottom + popupUnsupportedCameraHelpHeight > SystemParameters.PrimaryScreenHeight)
                {
                    // The list fits below but the help does not, so the help is placed directly
                    // above the combo box.
                    PopupUnsupportedCameraHelp.VerticalOffset = -(cb.ActualHeight + popupUnsupportedCameraHelpHeight);
                }
                else
                {
                    PopupUnsupportedCameraHelp.VerticalOffset = element.ActualHeight;
                }
            });
        }
    }
}
