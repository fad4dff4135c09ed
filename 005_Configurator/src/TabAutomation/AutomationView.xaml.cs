/*
 * Shows automation settings beside a channels tree. When a view model arrives as the DataContext,
 * the tree is built from the channel configuration and its selection is wired up. The view model
 * is then told that loading has finished. Each tree selection is passed to the view model and
 * switches between the channel tab control and the secondary-object view, then makes sure the
 * visible tab control has a visible tab selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Common;
using Gardalor.GUI;
using GUISDK;
using Localization.Strings.Configurator;
using Gardalor.Config;
using GUISDK.Themes;
using System.Windows.Controls.Primitives;

namespace Configurator.TabAutomation
{
    /// <summary>
    /// Interaction logic for AutomationView.xaml
    /// </summary>
    public partial class AutomationView : UserControl
    {
        /// <summary>
        /// Set on every DataContext change; null when the context is cleared.
        /// </summary>
        private AutomationVm _automationVm;

        public AutomationView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // This is a hard cast, so a DataContext of another type throws here, while a null
            // context just stops.
            _automationVm = (AutomationVm)args.NewValue;
            if (_automationVm == null)
                return;
            new ChannelsTreeBuilder(false, true).BuildChannelsTree(
                TreeChannelsEditor, _automationVm.CommonConfig.ChannelsConfig.RootSecObject, null);
            TreeChannelsEditor.GetItemsSelector().SelectionChanged += OnChannelsTreeSelectionChanged;
            // Invoked only after the tree is built and the selection handler is attached.
            _automationVm.FinishLoading?.Invoke();
        }

        private void OnChannelsTreeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = TreeChannelsEditor.SelectedItem;
            if (item == null)
                return;
            // The view model is updated first, then one view is shown and the other collapsed,
            // depending on whether the item is a channel.
            _automationVm.SelectionChanged((ChannelTreeViewModel)item);
            var isChannel = item.TreeItemType == TreeItemType.Channel;
            AutomationTab.Visibility = isChannel ? Visibility.Visible : Visibility.Collapsed;
            AutomationViewForSecObject.Visibility = isChannel ? Visibility.Collapsed : Visibility.Visible;
            if (isChannel)
            {
                CheckTabControl(AutomationTab);
            }
            else
            {
                CheckTabControl(AutomationViewForSecObject.TabControl);
            }
        }

        /// <summary>
        /// If the selected tab is hidden, selects the first visible TabItem instead, and keeps the
        /// current selection if none is visible. Every exception is swallowed, so a failed check
        /// leaves the selection unchanged.
        /// </summary>
        private void CheckTabControl(TabControl tabControl)
        {
            try
            {
                var index = tabControl.Items.IndexOf(tabControl.SelectedItem);
                if (((TabItem)tabControl.Items[index]).Visibility == Visibility.Visible)
                    return;
                foreach (var item in tabControl.Items)
                {
                    if(((TabItem)item).Visibility == Visibility.Visible)
                    {
                        tabControl.SelectedItem = item;
                        break;
                    }
                }
            }
            catch (Exception)     
            {
            }
        }
    }
}
