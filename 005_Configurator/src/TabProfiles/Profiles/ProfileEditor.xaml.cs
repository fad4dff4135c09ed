/*
 * Keeps the channel tree and the channel grid in step. Picking a channel in one selects the same
 * channel Id in the other, in both directions.
 */
using System;
using System.Windows.Controls;

namespace Configurator.TabProfiles.Profiles
{
	/// <summary>
	/// Логика взаимодействия для ProfileEditor.xaml
	/// </summary>
	internal partial class ProfileEditor : UserControl
	{
		public ProfileEditor()
		{
			InitializeComponent();

			ChannelsOnGridSelector.SelectedChannelChanged += OnSelectedChannelChanged;
			ChannelsTreeSelector.ChannelSelected += ChannelsTreeSelectorOnChannelSelected;
		}

		private void ChannelsTreeSelectorOnChannelSelected(Guid channelId)
		{
			ChannelsOnGridSelector.SelectChannel(channelId);
		}

		private void OnSelectedChannelChanged(Guid channelId)
		{
			ChannelsTreeSelector.SelectChannelInTree(channelId);
		}
	}
}
