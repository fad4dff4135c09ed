/*
 * Code-behind that, once its DataContext becomes a SelectedMultiServerInfoVm, builds a checkable
 * channel tree with multicast-enabled channels ticked, and writes each later tick or untick of a
 * camera back to that channel's MulticastEnabled flag in the config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Gardalor.Config;
using GUISDK;

namespace Configurator.TabServers.MultiServerInfo
{
	public partial class SelectedMultiServerInfo
	{
		private CommonConfig _commonConfig;

		public SelectedMultiServerInfo()
		{
			this.InitializeComponent();
			DataContextChanged += OnDataContextChanged;
		}

		public CommonConfig CommonConfig
		{
			get { return this._commonConfig; }
		}

		#region Private Methods
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			SelectedMultiServerInfoVm vm = args.NewValue as SelectedMultiServerInfoVm;
			if (vm == null)
				return;

			_commonConfig = vm.CommonConfig;

			CheckableChannelTreeBuilder builder = new CheckableChannelTreeBuilder();
			SecObject channelsRoot = _commonConfig.ChannelsConfig.RootSecObject;
			// Only channels present in ChannelsBindings are considered for the initial ticks, each
			// looked up in ChannelsConfig.
			List<Guid> multicastChannels = _commonConfig.ChannelsBindings.Keys.Where(chId => _commonConfig.ChannelsConfig.GetChannel(chId).MulticastEnabled).ToList();

			builder.BuildChannelsTree(MulticastChannelTree, channelsRoot, null, true);
			builder.SetCheckedChannelsByGuid(multicastChannels);
			// The handler is attached after the initial ticks are set, so setting them does not
			// write back into the config.
			builder.CheckedStateChanged += MulticastChannelsTreeBuilderOnCheckedStateChanged;
		}

		private void MulticastChannelsTreeBuilderOnCheckedStateChanged(CheckableChannelTreeViewModel checkableChannelTreeViewModel)
		{
			// Root nodes, non-camera nodes and the indeterminate (null) state are ignored, so only
			// a definite camera tick changes the config.
			if (checkableChannelTreeViewModel.IsRoot)
				return;

			if (checkableChannelTreeViewModel.TreeItemType != TreeItemType.Camera)
				return;

			if (checkableChannelTreeViewModel.IsChecked == null)
				return;

			Guid channelId = checkableChannelTreeViewModel.Description.Id;
			_commonConfig.ChannelsConfig.GetChannel(channelId).MulticastEnabled = (Boolean)checkableChannelTreeViewModel.IsChecked;
		}
		#endregion //Private Methods
	}
}
