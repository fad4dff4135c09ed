using System;

namespace Configurator.TabProfiles
{

    /// <summary>
    /// Описывает аргументы для события ChannelGridPanelSelectionChanged
    /// </summary>
    public class ChannelGridPanelSelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Конструктор класса ChannelGridPanelSelectionChangedEventArgs
        /// </summary>
        /// <param name="channelGridPanel">Панель выделения</param>
        /// <param name="isSelected">Признак выбора панели</param>
        public ChannelGridPanelSelectionChangedEventArgs(ChannelGridPanel channelGridPanel, bool isSelected)
        {
            // Carries the panel whose selection changed and its new selection state.
            IsSelected = isSelected;
            ChannelGridPannel = channelGridPanel;
        }

        /// <summary>
        /// Признак выбора панели
        /// </summary>
        public bool IsSelected { get; }

        /// <summary>
        /// Панель выделения
        /// </summary>
        public ChannelGridPanel ChannelGridPannel { get; }
    }
}
