using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Gardalor;
using GUISDK;

namespace Configurator.TabPlans
{
    /// <summary>
    /// The channels tree beside a plan: a channel is dragged from it onto the plan (as "chDef", its tree node, which the
    /// plans editor drops as a camera), and the camera selected on the plan is selected in it.
    /// </summary>
    public partial class CamerasInPlanSelector
    {
        private readonly ChannelsTreeBuilder _treeBuilder = new ChannelsTreeBuilder(false, true);
        private Point _dragStart;

        public CamerasInPlanSelector()
        {
            InitializeComponent();
        }

        public void FillChannelsTreeView(ISecObjectDescription rootSecObject)
        {
            _treeBuilder.BuildChannelsTree(ChannelsTree, rootSecObject, null);
        }

        /// <summary>Selects the channel's line (when the channel is in the tree).</summary>
        public void UnderlineCameraInTheTree(Guid channelId)
        {
            var node = ChannelsTree.GetRoot().GetNodesByPredicate(
                n => n is ChannelTreeViewModel && n.TreeItemType == TreeItemType.Channel && ((ChannelTreeViewModel)n).Description.Id == channelId, true)
                .FirstOrDefault();
            ChannelsTree.SetSelectedNode(node);
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(null);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            var moved = _dragStart - e.GetPosition(null);
            if (Math.Abs(moved.X) <= SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) <= SystemParameters.MinimumVerticalDragDistance)
                return;
            var channel = _treeBuilder.SelectedItem as ChannelTreeViewModel;
            if (channel == null || channel.TreeItemType != TreeItemType.Channel)
                return;
            DragDrop.DoDragDrop(ChannelsTree, new DataObject("chDef", channel), DragDropEffects.Move);
        }
    }
}
