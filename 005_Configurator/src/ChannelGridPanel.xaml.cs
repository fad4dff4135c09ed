using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Gardalor.Config;
using GUISDK.Themes;

namespace Configurator
{
	public partial class ChannelGridPanel : UserControl
	{
		#region Private and internal members

		/// <summary>
		/// Longer channel names are cut to 13 characters plus "..." and the full name goes in the
		/// tooltip.
		/// </summary>
		private const int MaxTextBlockLength = 13;

		private static readonly Brush EmptyColor = StyleDictionary.LightBrush;
		private static readonly Brush FilledColor = StyleDictionary.DisabledGrayBrush;
		private static readonly Brush SelectedColor = StyleDictionary.BlueBrush;

		/// <summary>
		/// A static registry shared by all panels, used to keep single selection; Release must be
		/// called or panels stay referenced.
		/// </summary>
		private static readonly List<ChannelGridPanel> PanelsList = new List<ChannelGridPanel>();

		#endregion Private and internal members


		public ChannelGridPanel()
		{
            InitializeComponent();
			RefreshColor();
			// Добавляем экземпляр в общий список
			PanelsList.Add(this);

			// Set after the first RefreshColor, which does not raise any event.
			AllowRaiseSelectedEvent = true;
		}

		public bool AllowRaiseSelectedEvent { get; set; }

		/// <summary>
		/// Событие на изменения состояния выбора в пределах видимости текущего объекта.
		/// </summary>
		public event EventHandler<TabProfiles.ChannelGridPanelSelectionChangedEventArgs> SelectionChanged;

		/// <summary>
		/// Выбрана ли панель.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				// The event is raised on every assignment, even when the value does not change.
				_isSelected = value;
				if (AllowRaiseSelectedEvent)
				{
					var eventArgs = new TabProfiles.ChannelGridPanelSelectionChangedEventArgs(this, value);
					SelectionChanged?.Invoke(this, eventArgs);
				}

				// Deselecting the other panels raises their SelectionChanged events too, so
				// selection stays exclusive across all registered panels.
				if (value)
				{
					foreach (var panel in PanelsList)
					{
						if (!Equals(panel, this)) panel.IsSelected = false;
					}
				}

				RefreshColor();
			}
		}
		private bool _isSelected;
		private SecChannel _channel;
		/// <summary>
		/// Информация о канале.
		/// </summary>
		public SecChannel Channel
		{
			get
			{
				return _channel;
			}
			set
			{
				_channel = value;
				// The view is updated later at Background priority, so Text and ToolTip lag behind
				// Channel until the dispatcher runs.
				Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(UpdateProp));
			}
		}

		/// <summary>
		/// Высвободить ресурсы при удалении панели.
		/// </summary>
		public void Release()
		{
			PanelsList.Remove(this);
		}

		/// <summary>
		/// Возвращает выбранную в данный момент панель с каналом канал.
		/// </summary>
		/// <returns>Выбранную в данный момент панель с каналом канал.</returns>
		public static ChannelGridPanel GetSelected()
		{
			// Returns null when no panel is selected.
			var selectedPanel = PanelsList.FirstOrDefault(panel => panel._isSelected);
			return selectedPanel;
		}

		/// <summary>
		/// Обновить свойства (id, имя) панели.
		/// </summary>
		private void UpdateProp()
		{
			try
			{
				if (_channel != null)
				{
					MainPanel.ToolTip = _channel.Name;
					TbText.ToolTip = null;
					string text;
					// Example: a 20-character name shows its first 13 characters followed by
					// "...".
					if (_channel.Name.Length > MaxTextBlockLength)
					{
						text = _channel.Name.Substring(0, MaxTextBlockLength) + "...";
					}
					else
					{
						text = _channel.Name;
					}

					TbText.Text = text;
				}
				else
				{
					MainPanel.ToolTip = null;
					TbText.Text = string.Empty;
				}
				RefreshColor();
			}
			catch (Exception e)
			{
				// Errors are logged and not rethrown, because this runs from the dispatcher queue.
				Logger.Error(e, "Error occurred while updating view through dispatcher");
			}
		}

		/// <summary>
		/// Обновить цвет панели.
		/// </summary>
		private void RefreshColor()
		{
			if (_isSelected)
			{
				Background = SelectedColor;
			}
			else
			{
				Background = _channel == null ? EmptyColor : FilledColor;
			}
		}
	}
}
