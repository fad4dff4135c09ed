/*
 * Panel content that lists the channels of the opened MCM files as a checkable tree. The tree is
 * rebuilt from the external data on construction and on every ConfigChanged event, with the
 * currently displayed channels checked and a delete button on each camera node. The add command
 * asks the external data to add a file, and the set command pushes the checked channels back. A
 * node's delete button first removes that file's channels from the selection and then removes the
 * file itself. _selectedChannels carries the selection between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GUISDK;
using Localization.Strings.GUI;
using GUISDK.Helpers;
using GUISDK.SidePanel;
using GUISDK.Themes;

namespace CalviRa
{
	/// <summary>
	/// Логика взаимодействия для ChannelsSelector.xaml
	/// </summary>
	public partial class ChannelsSelector : UserControl, ICloseableContent
	{
		#region Construction and destruction

		internal ChannelsSelector(IMcmToolPanelExternalData externalData, IMcmFilesStorage mcmFilesStorage)
		{
			if (mcmFilesStorage == null)
			{
				throw new ArgumentNullException(nameof(mcmFilesStorage));
			}

			InitializeComponent();
			_externalData = externalData;
			_mcmFilesStorage = mcmFilesStorage;
			_channelsBuilder = new CheckableChannelTreeBuilderWithButton();
			SetChannelsCommand = new Gardalor.GUI.RelayCommand(SetChannels);
			AddMcmFileCommand = new Gardalor.GUI.RelayCommand(AddMcmFile);
			// Subscribed before the first build, so later config changes rebuild the tree; Dispose
			// removes this handler.
			_externalData.ConfigChanged += UpdateChannelsTree;
			UpdateChannelsTree();
		}

		/// <summary>
		/// Clears the subscribers of both events, unsubscribes from config changes and disposes the
		/// tree builder; _externalData is nulled, so a second call skips the unsubscription.
		/// </summary>
		public void Dispose()
		{
			PropertyChanged = null;
			Closed = null;
			// Closing the panel (×) and disposing its button both dispose the selector.
			if (_externalData != null)
				_externalData.ConfigChanged -= UpdateChannelsTree;
			_externalData = null;
			_channelsBuilder.Dispose();
		}

		/// <summary>
		/// Closing is never refused.
		/// </summary>
		public bool TryClose()
		{
			return true;
		}

		#endregion Construction and destruction

		#region INotifyPropertyChanged

		public event Action Closed;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion INotifyPropertyChanged

		#region Properties

		public System.Windows.Input.ICommand AddMcmFileCommand
		{
			get
			{
				return _addMcmFile;
			}
			set
			{
				if (_addMcmFile != value)
				{
					_addMcmFile = value;
					OnPropertyChanged("AddMcmFileCommand");
				}
			}
		}

		public System.Windows.Input.ICommand SetChannelsCommand
		{
			get
			{
				return _setChannels;
			}
			set
			{
				if (_setChannels != value)
				{
					_setChannels = value;
					OnPropertyChanged("SetChannelsCommand");
				}
			}
		}

		/// <summary>
		/// Read live from the tree's check marks, not from _selectedChannels, which changes only
		/// when the tree is rebuilt, the selection is saved or a file is removed.
		/// </summary>
		public List<Guid> SelectedChannels => _channelsBuilder.GetCheckedChannelsGuids();

		#endregion Properties

		#region Fields
		private List<Guid> _selectedChannels = new List<Guid>();
		private System.Windows.Input.ICommand _addMcmFile;
		private System.Windows.Input.ICommand _setChannels;
		/// <summary>
		/// Билдер дерева каналов
		/// </summary>
		private readonly CheckableChannelTreeBuilderWithButton _channelsBuilder;
		private Gardalor.ISecObjectDescription _secObjectDescription;
		private IMcmToolPanelExternalData _externalData;
		private readonly IMcmFilesStorage _mcmFilesStorage;

		#endregion Fields
#pragma warning disable 1591
		private void UpdateChannelsTree()
		{
			// The builder is disposed and reused for the new tree; the selection is then reloaded
			// from the external data, replacing whatever _selectedChannels held.
			_channelsBuilder.Dispose();
			_secObjectDescription = _externalData.RootSecObjectDescription;
			_selectedChannels = new List<Guid>(_externalData.GetDisplayedChannels());

			// All channels are laid out first, and only then are the displayed ones checked by
			// GUID.
			_channelsBuilder.BuildChannelsTree(ChannelsTree, _secObjectDescription,
				new List<Guid>(_externalData.AllChannels), false);
			_channelsBuilder.SetCheckedChannelsByGuid(_selectedChannels);
			// Only camera nodes get the delete button; its text is the localized delete label, and
			// pressing it passes the node to CommandAction.
			ChannelsTree.GetRoot().PerformActionOnNodes(item =>
			{
				var checkableItem = item as CheckableWithButtonTreeViewModel;
				if (checkableItem != null && checkableItem.TreeItemType == TreeItemType.Camera)
				{
					checkableItem.AdditionalContent = Localization.Strings.CalviRa.Main.DeleteMcmFile;
					checkableItem.SetCommandAction(CommandAction);
				}
			}, false);
			_channelsBuilder.ExpandAllTree(true);
		}

		/// <summary>
		/// The node's Name is taken as the file name; any other parameter type is ignored.
		/// </summary>
		private void CommandAction(object o)
		{
			var trackViewModel = o as CheckableWithButtonTreeViewModel;
			if (trackViewModel != null)
			{
				RemoveMcmFile(trackViewModel.Name);
			}
		}

		/// <summary>
		/// After the external data adds the file, the current check marks are captured and the tree
		/// is rebuilt.
		/// </summary>
		private void AddMcmFile(object o)
		{
			_externalData.AddMcmFile();
			SaveDisplayedConfig();
			UpdateChannelsTree();
		}

		/// <summary>
		/// The list is cleared and refilled in place rather than replaced.
		/// </summary>
		private void SaveDisplayedConfig()
		{
			_selectedChannels.Clear();
			foreach (var guid in _channelsBuilder.GetCheckedChannelsGuids())
			{
				_selectedChannels.Add(guid);
			}
		}


		/// <summary>
		/// Only the in-memory selection loses the file's channel GUIDs; an unknown name leaves it
		/// untouched.
		/// </summary>
		private void DeleteChannelsFromConfig(string fileName)
		{
			var mcmFiles = _mcmFilesStorage.Files.ToList();
			// Same match as the storage uses, so both pick the same file.
			var mcmFilesFind = mcmFiles.Find(info => info.FileName == fileName || System.IO.Path.GetFileName(info.FileName) == fileName);
			if (mcmFilesFind == null)
			{
				return;
			}
			foreach (var trackInfo in mcmFilesFind.TracksInfo)
			{
				_selectedChannels.Remove(trackInfo.ChannelId);
			}
		}

		/// <summary>
		/// Once the file's channels are dropped from the selection and the file is removed, the
		/// reduced selection is pushed with both flags set to true.
		/// </summary>
		private void RemoveMcmFile(string fileName)
		{
			DeleteChannelsFromConfig(fileName);
			_externalData.RemoveMcmFile(fileName);			
			_externalData.SetChannels(_selectedChannels, true, true);
		}

		private void SetChannels(object o)
		{
			// The command parameter's text must parse as a Boolean, such as true or "False"; any
			// other text throws FormatException, and a null parameter throws before parsing.
			var force = bool.Parse(o.ToString());
			SaveDisplayedConfig();
			_externalData.SetChannels(_selectedChannels, force, true);
		}
	}
}
