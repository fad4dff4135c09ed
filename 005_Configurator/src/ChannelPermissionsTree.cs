/*
 * A WPF control that shows security objects (building icon) and channels (camera icon) as a
 * checkbox tree. The boxes allow or forbid one user group's real-time or archive access per
 * channel, depending on the mode. Initialize builds the tree breadth-first from the channels' root
 * object. The group arrives through the tree's DataContext, and the check states are then loaded
 * from CommonConfig.ChannelsBindings. Clicking a box writes Allow or Forbid calls to CommonConfig,
 * then recomputes every ancestor box as all checked, none checked or mixed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Gardalor.Config;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Configurator
{
	public partial class ChannelPermissionsTree: UserControl
	{
		// fields
		CommonConfig			commonConfig;
		/// <summary>
		/// Chooses between the real-time and archive calls and lists.
		/// </summary>
		ChannelPermissionsTreeModes	mode;
		/// <summary>
		/// Null until DataContextChanged supplies a UserGroup; passed unchanged to every Allow and
		/// Forbid call.
		/// </summary>
		UserGroup			curGroup;

		// methods
		public ChannelPermissionsTree()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Rebuilds all items; a null config leaves the existing tree untouched. The two queues
		/// move in step, so each dequeued SecObject is paired with the item that displays it. The
		/// root pairs with tvChannels itself and so gets no row of its own.
		/// </summary>
		public void Initialize(CommonConfig commonConfig, ChannelPermissionsTreeModes mode)
		{
			this.commonConfig = commonConfig;
			this.mode = mode;
			if (commonConfig != null)
			{
				tvChannels.Items.Clear();
				Queue<SecObject> q= new Queue<SecObject>();
				Queue<ItemsControl> par = new Queue<ItemsControl>();
				q.Enqueue(commonConfig.ChannelsConfig.RootSecObject);
				par.Enqueue(tvChannels);
				while (q.Count > 0)
				{
					SecObject curObj = q.Dequeue();
					ItemsControl curPar = par.Dequeue();
					// Child objects are added before channels, so under each node the sub-objects
					// come first.
					foreach (var childObj in curObj.childObjects)
					{
						q.Enqueue(childObj);
						par.Enqueue(AddSecObject(curPar,childObj));
					}
					foreach (var channel in curObj.channels)
						AddChannel(curPar, channel);
				}
				// If the group was set before Initialize, states are loaded here; otherwise
				// DataContextChanged loads them later.
				if (curGroup != null)
					RefreshAllCheckBoxes();
			}
		}
		/// <summary>
		/// A parent is checked when every child is checked, unchecked when none are, and
		/// indeterminate (null) when mixed. An indeterminate child counts as unchecked, and an item
		/// with no children becomes checked.
		/// </summary>
		private void DetermineCheckState(ItemsControl ic)
		{
			if (ic.Items.Count > 0)
			{
				bool all = true, none = true;
				foreach(ItemsControl child in ic.Items)
					if (IsChecked(child))
						none = false;
					else
						all = false;
				if (all) SetItemChecked(ic, true);
				else if (none) SetItemChecked(ic, false);
				else SetItemChecked(ic, null);
			}
			else SetItemChecked(ic, true);
		}
		/// <summary>
		/// The header is a checkbox, a 16x16 camera icon and a text bound two-way to the channel's
		/// Name. The checkbox's DataContext carries the channel for the click handler.
		/// </summary>
		private void AddChannel(ItemsControl parItem, SecChannel channel)
		{
			TreeViewItem tvi = new TreeViewItem();
			StackPanel sp = new StackPanel();
			sp.Orientation = Orientation.Horizontal;
			CheckBox chB = new CheckBox();
			chB.DataContext = channel;
			chB.Click += new RoutedEventHandler(chBchannel_Click);
			Image img = new Image();

			img.Margin = new Thickness(5,0,5,0);
			img.Width = 16;
			img.Height = 16;
			img.Stretch = Stretch.Fill;
			img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/camera.png"));

			TextBlock tb = new TextBlock();
			sp.Children.Add(chB);
			sp.Children.Add(img);
			sp.Children.Add(tb);
			tvi.Header = sp;
			tvi.DataContext = channel;
			System.Windows.Data.Binding nameBinding = new System.Windows.Data.Binding();
			nameBinding.Source = channel;
			nameBinding.Mode = BindingMode.TwoWay;
			nameBinding.Path = new PropertyPath("Name");
			tb.SetBinding(TextBlock.TextProperty, nameBinding);
			parItem.Items.Add(tvi);
			if (parItem is TreeViewItem)
				(parItem as TreeViewItem).IsExpanded = true;
		}

		void chBchannel_Click(object sender, RoutedEventArgs e)
		{
			SecChannel scCh = (sender as CheckBox).DataContext as SecChannel;
			ItemsControl ic = GetItemsControl(sender as CheckBox);
			bool? b = (sender as CheckBox).IsChecked;
			// Anything other than true, including indeterminate, is treated as a forbid.
			if (b == true)
				if (mode == ChannelPermissionsTreeModes.RealTime)
					commonConfig.AllowRTchannel(scCh.Id, curGroup);
				else
					commonConfig.AllowArchiveChannel(scCh.Id, curGroup);
			else
				if (mode == ChannelPermissionsTreeModes.RealTime)
					commonConfig.ForbidRTchannel(scCh.Id,curGroup);
				else
					commonConfig.ForbidArchiveChannel(scCh.Id, curGroup);
			// Starts from the parent of the channel's own item and climbs to tvChannels,
			// bottom-up. Each level then reads children that were already recomputed.
			for (ic = ic.Parent as ItemsControl; ic != tvChannels; ic = ic.Parent as ItemsControl)
				DetermineCheckState(ic);
		}
		/// <summary>
		/// Builds the same header as AddChannel but with a building icon. It returns the new item
		/// so Initialize can attach this object's children under it.
		/// </summary>
		private ItemsControl AddSecObject(ItemsControl parItem, SecObject childSobj)
		{
			TreeViewItem tvi = new TreeViewItem();
			StackPanel sp = new StackPanel();
			sp.Orientation = Orientation.Horizontal;
			CheckBox chB = new CheckBox();
			chB.DataContext = childSobj;
			chB.Click += new RoutedEventHandler(chBsobj_Click);
			Image img = new Image();

			img.Margin = new Thickness(5,0,5,0);
			img.Width = 16;
			img.Height = 16;
			img.Stretch = Stretch.Fill;
			img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/building.png"));

			TextBlock tb = new TextBlock();
			sp.Children.Add(chB);
			sp.Children.Add(img);
			sp.Children.Add(tb);
			tvi.Header = sp;
			tvi.DataContext = childSobj;
			System.Windows.Data.Binding nameBinding = new System.Windows.Data.Binding();
			nameBinding.Source = childSobj;
			nameBinding.Mode = BindingMode.TwoWay;
			nameBinding.Path = new PropertyPath("Name");
			tb.SetBinding(TextBlock.TextProperty, nameBinding);
			parItem.Items.Add(tvi);
			if (parItem is TreeViewItem)
				(parItem as TreeViewItem).IsExpanded = true;
			return tvi;
		}

		void chBsobj_Click(object sender, RoutedEventArgs e)
		{
			SecObject scObj = (sender as CheckBox).DataContext as SecObject;
			ItemsControl ic = GetItemsControl(sender as CheckBox);
			bool? b = (sender as CheckBox).IsChecked;
			// A null (indeterminate) click state collapses to false, so it forbids every channel
			// below.
			bool tempB = b == true;
			// Breadth-first over all descendants: object items are enqueued for deeper levels, and
			// channel items get Allow or Forbid.
			Queue<ItemsControl> q = new Queue<ItemsControl>();
			q.Enqueue(ic);
			while (q.Count > 0)
			{
				foreach (ItemsControl child in q.Dequeue().Items)
				{
					if (child.DataContext is SecObject)
					{
						q.Enqueue(child);
					}
					else
					{
						SecChannel scCh = child.DataContext as SecChannel;
						if (tempB)
							if (mode == ChannelPermissionsTreeModes.RealTime)
								commonConfig.AllowRTchannel(scCh.Id,curGroup);
							else
								commonConfig.AllowArchiveChannel(scCh.Id, curGroup);
						else
							if (mode == ChannelPermissionsTreeModes.RealTime)
							commonConfig.ForbidRTchannel(scCh.Id,curGroup);
						else
							commonConfig.ForbidArchiveChannel(scCh.Id, curGroup);
					}
					// Object and channel boxes below both take the clicked state.
					SetItemChecked(child, tempB);
					
				}
			}
			for (ic = ic.Parent as ItemsControl; ic != tvChannels; ic = ic.Parent as ItemsControl)
				DetermineCheckState(ic);
		}
		/// <summary>
		/// Breadth-first over logical children, returning the first CheckBox found. An item's own
		/// header checkbox lies two levels down, while a child item's checkbox lies three levels
		/// down, so the item's own box is found first.
		/// </summary>
		private CheckBox GetCheckBox(ItemsControl ic)
		{
			Queue<DependencyObject> q = new Queue<DependencyObject>();
			q.Enqueue(ic);
			while (q.Count > 0)
				foreach (DependencyObject child in LogicalTreeHelper.GetChildren(q.Dequeue()))
				{
					if (child is CheckBox)
						return child as CheckBox;
					else
						q.Enqueue(child);
				}
			return null;
		}
		/// <summary>
		/// Climbs Parent links from the checkbox, through the header StackPanel, to the
		/// TreeViewItem that holds it.
		/// </summary>
		private ItemsControl GetItemsControl(CheckBox chB)
		{
			DependencyObject d = chB.Parent;
			while (!(d is ItemsControl))
				d = (d as FrameworkElement).Parent;
			return d as ItemsControl;
		}
		private void SetItemChecked(ItemsControl ic, bool? isChecked)
		{
			GetCheckBox(ic).IsChecked = isChecked;
		}
		private bool IsChecked(ItemsControl ic)
		{
			bool? b = GetCheckBox(ic).IsChecked;
			// Only true counts as checked.
			return !(b == false || b == null);
		}
		private void RefreshAllCheckBoxes()
		{
			Queue<ItemsControl> q = new Queue<ItemsControl>();
			// Object items are pushed in breadth-first order, so popping visits deeper objects
			// before their ancestors. For root A with child B, the pushes are A then B and the
			// pops are B then A.
			Stack<ItemsControl> st = new Stack<ItemsControl>();
			q.Enqueue(tvChannels);
			while (q.Count > 0)
				foreach (ItemsControl child in q.Dequeue().Items)
				{
					if (child.DataContext is SecObject)
					{
						q.Enqueue(child);
						st.Push(child);
					}
					else
					{
						SecChannel c = child.DataContext as SecChannel;
						List<UserGroup> l;
						if (mode == ChannelPermissionsTreeModes.RealTime)
							l = commonConfig.ChannelsBindings[c.Id].ForbiddenGroupsRT;
						else
							l = commonConfig.ChannelsBindings[c.Id].ForbiddenGroupsArchive;
						// A channel is checked when the current group is absent from that
						// channel's forbidden list for the mode.
						SetItemChecked(child, !l.Contains(curGroup));
					}
				}
			while (st.Count > 0)
			{
				ItemsControl ic = st.Pop();
				DetermineCheckState(ic);
			}
		}
		
		// event handlers
		private void tvChannels_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A DataContext that is not a UserGroup gives null and leaves the boxes as they are.
			curGroup = e.NewValue as UserGroup;
			if (curGroup != null)
				RefreshAllCheckBoxes();
		}
	}
}
