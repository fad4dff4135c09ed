/*
 * Hosts a profile's channels grid and relays its selection changes outward and its move and swap
 * requests to ChannelsOnGridSelectorVm. It follows grid type changes on whichever view model is
 * the current DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabProfiles.Profiles
{
	/// <summary>
	/// Логика взаимодействия для ChannelsOnGridSelector.xaml
	/// </summary>
	internal partial class ChannelsOnGridSelector : UserControl
	{
		public ChannelsOnGridSelector()
		{
			InitializeComponent();
			ChannelsGridWrapper.SelectedChannelChanged += OnSelectedChannelChanged;
			DataContextChanged += OnDataContextChanged;
			// The grid's moves and swaps go to the view model's command.
			ChannelsGridWrapper.ChannelsSwaped += (sender, args) => (DataContext as ChannelsOnGridSelectorVm)?.SwapChannelsCommand.Execute(args);
		}

		public event Action<Guid> SelectedChannelChanged;

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			// The previous view model is unsubscribed so that a replaced DataContext no longer
			// reaches this control.
			var oldVm = dependencyPropertyChangedEventArgs.OldValue as ChannelsOnGridSelectorVm;
			if (oldVm != null)
			{
				oldVm.GridTypeVm.GridTypeChanging -= OnGridTypeChanging;
			}

			var vm = DataContext as ChannelsOnGridSelectorVm;
			if (vm == null)
			{
				return;
			}
			vm.GridTypeVm.GridTypeChanging += OnGridTypeChanging;
		}

		private void OnGridTypeChanging()
		{
			// A grid type change clears the wrapper's ProfileChanging flag.
			ChannelsGridWrapper.ProfileChanging = false;
		}

		public void SelectChannel(Guid guid)
		{
			// Selection coming from outside, such as the channel tree, is passed down to the grid
			// by channel or object id.
			ChannelsGridWrapper.SelectChannelOrObject(guid);
		}

		private void OnSelectedChannelChanged(Guid guid)
		{
			SelectedChannelChanged?.Invoke(guid);
		}
	}
}
