/*
 * Shows a channel's folder path as a one-line header that fits a fixed width budget, shortening it
 * from the left when needed. When the data context becomes a ChannelSettingsEditorVm, the control
 * subscribes to its FullChannelPathChanged event and asks it to process the path. Each path it
 * raises is cached and rendered, and size changes render it again. The path list holds the channel
 * name first, followed by its folders. Rendering turns the width budget into a character count
 * using the average width of one header character. Dispose detaches the two control events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using GUISDK.Helpers;
using Localization.Strings;
using Strings = Localization.Strings;

namespace Configurator.TabCameras
{
    internal partial class ChannelSettingsEditor : IDisposable
    {
        /// <summary>
        /// The view model currently subscribed to, kept so its handler can be detached when the
        /// data context changes.
        /// </summary>
        private ChannelSettingsEditorVm _channelSettingsEditorVm;

        /// <summary>
        /// Width budget for the header, in the same units as the measured text width; dividing it
        /// by the per-character width gives a character count.
        /// </summary>
        private const int MaxLengthForChannelPath = 600;

        /// <summary>
        /// Average width of one header character, measured on a size change; a value near zero
        /// means not measured yet.
        /// </summary>
        private double _headerOneSymbolLength;
        /// <summary>
        /// Most recent path from the view model, channel name first; null makes the header show the
        /// all-channels text.
        /// </summary>
        private List<string> _lastFullChannelPath;

        public ChannelSettingsEditor()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            SizeChanged += OnSizeChanged;
        }

        public void Dispose()
        {
            DataContextChanged -= OnDataContextChanged;
            SizeChanged -= OnSizeChanged;
        }

        /// <summary>
        /// Keeps the tab control off hidden tabs: if the selected tab is not visible, selection
        /// falls back to ExpConSettings.
        /// </summary>
        public void CheckSelectedTab()
        {
            var selectedTab = Tabs.SelectedItem as TabItem;
            if (selectedTab != null)
            {
                if (selectedTab.Visibility != Visibility.Visible)
                {
                    Tabs.SelectedItem = ExpConSettings;
                }
            }
        }


        public string GetFormattedLogStr(string info)
        {
            return info;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Measures the current header text with unlimited space and divides its width by its
            // length, e.g. 120 units over 16 characters gives 7.5 per character; this runs only
            // while the stored value is near zero or infinite.
            if (Math.Abs(_headerOneSymbolLength) < 0.01 || double.IsInfinity(_headerOneSymbolLength))
            {
                ChannelFullName.Measure(new Size(double.MaxValue, double.MaxValue));
                var desiredWidth = ChannelFullName.DesiredSize.Width;
                _headerOneSymbolLength = desiredWidth / ChannelFullName.Text.Length;
            }
            SetTrimmedFromLeftSideFullChannelPath();
        }

        private void SetTrimmedFromLeftSideFullChannelPath()
        {
            // An infinite per-character width cannot give a character count, so the header text is
            // left unchanged.
            if (double.IsInfinity(_headerOneSymbolLength))
            {
                return;
            }
            if (_lastFullChannelPath == null)
            {
                ChannelFullName.Text = Strings.GUI.ChannelCheckTree.AllChannelsAndObjects;
                return;
            }

            // Three characters are held back from the count, e.g. 600 / 7.5 = 80 gives 77.
            var maxSymbolsCountInChannelPath = (int)(MaxLengthForChannelPath / _headerOneSymbolLength) - 3;

            var channelName = _lastFullChannelPath.FirstOrDefault();
            if (channelName == null)
            {
                return;
            }
            // Folder names are shortened before joining, and whole parts are dropped only if the
            // joined path is still too long.
            var trimmedChannelPath = TrimFoldersInPath().ToList();
            var fullChannelPath = GetFullNamePath(trimmedChannelPath);
            if (fullChannelPath.Length < maxSymbolsCountInChannelPath)
            {
                ChannelFullName.Text = fullChannelPath;
                return;
            }

            // When the channel name alone fills the budget, only the shortened name is shown, with
            // no folders.
            if (maxSymbolsCountInChannelPath <= channelName.Length)
            {
                ChannelFullName.Text = TrimNameWithDots(channelName, maxSymbolsCountInChannelPath);
                return;
            }

            var trimmedPathParts = TrimFullNameByFolder(trimmedChannelPath, maxSymbolsCountInChannelPath);
            ChannelFullName.Text = trimmedPathParts;
        }

        private string GetFullNamePath(IEnumerable<string> lastFullChannelPath)
        {
            var pathPartWithTrimmming = lastFullChannelPath.Select(pathPart =>
            {
                return pathPart;
            }).ToList();
            // The list holds the channel name first, so reversing puts the outermost folder first
            // and the channel last.
            pathPartWithTrimmming.Reverse();
            return string.Join(" > ", pathPartWithTrimmming);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // The old view model is unsubscribed first so it stops updating this control; a data
            // context of another type leaves the field on the old, already unsubscribed, instance.
            if (_channelSettingsEditorVm != null)
            {
                _channelSettingsEditorVm.FullChannelPathChanged -= ChannelSettingsEditorVmOnFullChannelPathChanged;
            }

            var newValue = args.NewValue as ChannelSettingsEditorVm;
            if (newValue != null)
            {
                _channelSettingsEditorVm = newValue;
                _channelSettingsEditorVm.FullChannelPathChanged += ChannelSettingsEditorVmOnFullChannelPathChanged;
                _channelSettingsEditorVm.ProcessFullChannelPath();
            }
        }

        private void ChannelSettingsEditorVmOnFullChannelPathChanged(List<string> fullChannelPath)
        {
            _lastFullChannelPath = fullChannelPath;
            SetTrimmedFromLeftSideFullChannelPath();
        }

        private static string TrimNameWithDots(string channelName, int maxSymbolsCountInChannelPath)
        {
            if (channelName.Length <= maxSymbolsCountInChannelPath)
            {
                return channelName;
            }
            // Leaves room for the three dots, e.g. a 50-character name with a budget of 30 becomes
            // its first 27 characters plus "...".
            var needSymbols = maxSymbolsCountInChannelPath - 3;
            return channelName.Substring(0, needSymbols) + "...";
        }

        private IEnumerable<string> TrimFoldersInPath()
        {
            var fullPath = new List<string>();
            for (var index = 0; index < _lastFullChannelPath.Count; index++)
            {
                var pathPart = _lastFullChannelPath[index];
                // Every folder part longer than 20 characters is cut to 17 plus "...", exactly 20;
                // index 0, the channel name, is never cut.
                if (_lastFullChannelPath[index].Length > 20 && index != 0)
                {
                    pathPart = _lastFullChannelPath[index].Substring(0, 17) + "...";
                }
                fullPath.Add(pathPart);
            }
            return fullPath;
        }

        /// <summary>
        /// Walks from the channel name outward, prepending each part, so the output reads from
        /// folder to channel; at the first part that would reach the budget it prepends "... &gt; "
        /// and stops. With parts Cam1, Floor2, Building and a budget of 15: Cam1 (4), then Floor2
        /// &gt; Cam1 (13), then 13 + 8 reaches 15, giving ... &gt; Floor2 &gt; Cam1. The separator
        /// about to be added is not counted in the check.
        /// </summary>
        private static string TrimFullNameByFolder(IEnumerable<string> lastFullChannelPath, int maxCountSymbols)
        {
            var sb = new StringBuilder();
            foreach (var pathPart in lastFullChannelPath)
            {
                if (sb.Length + pathPart.Length >= maxCountSymbols)
                {
                    sb.Insert(0, "... > ");
                    break;
                }
                if (sb.Length != 0)
                {
                    sb.Insert(0, " > ");
                }
                sb.Insert(0, pathPart);
            }
            return sb.ToString();
        }
    }
}
