using System;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;

namespace CalviRa
{
    /// <summary>
    /// Grid controller for the player: full-screen and alarm cells are not supported, and only cell
    /// edits change the shared grid config.
    /// </summary>
    internal class McmGridsController : IGridsController
    {
        /// <summary>
        /// This is the same config instance the window passes to the grid, so edits here change
        /// what the grid shows.
        /// </summary>
        private readonly GridConfig _gridConfig;

        /// <summary>
        /// Dummy
        /// </summary>
        public bool IsGridInFullScreenMode => false;

        /// <summary>
        /// Конструктор
        /// </summary>
        public McmGridsController(GridConfig gridConfig)
        {
            _gridConfig = gridConfig;
        }

        /// <summary>
        /// Уборка мусора
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Тип текущей раскладки
        /// </summary>
        public GridTypes CurrentGridType => _gridConfig.GridType;

        /// <summary>
        /// Перетаскивание вьюверов не отключается
        /// </summary>
        public bool DraggingViewersDisabled
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Dummy
        /// </summary>
        public void TurnOnFullScreenMode(int placeIndex)
        {
            
        }

        /// <summary>
        /// Пытаемся поменять конфиг грида
        /// </summary>
        public GridCellConfig TryModifyCellConfig(int placeIndex, GridCellMode mode, Guid channelId)
        {
            var capacity = GridTypesHelper.TypeCapacity(_gridConfig.GridType);
            // Places outside the current layout's capacity are refused; for example, in a layout
            // of 4 cells index 4 gives null. Negative indexes are not checked here.
            if (placeIndex >= capacity) return null;

            var cellConfig = _gridConfig.ModifyOrCreateCellConfig(placeIndex, channelId);
            // The mode is applied to the cell for every call, whether it already existed or was
            // just created.
            cellConfig.Mode = mode;

            return cellConfig;
        }

        /// <summary>
        /// Пытаемся удалить конфиг канала
        /// </summary>
        public bool TryRemoveCellConfig(int placeIndex)
        {
            var capacity = GridTypesHelper.TypeCapacity(_gridConfig.GridType);
            // Same capacity rule as cell edits: out-of-range places report false without touching
            // the config.
            if (placeIndex >= capacity) return false;

            return _gridConfig.RemoveCellConfig(placeIndex);
        }

        /// <summary>
        /// Не поддерживается
        /// </summary>
        public void SetMonitoringAlarmCell(int placeIndex)
        {
        }

        /// <summary>
        /// Не поддерживается
        /// </summary>
        public bool TryPlaceMonitoringAlarmCell(CoreEvent newEvent, AlarmInfo alarmInfo, out int alarmPlacedIndex)
        {
            // The out parameter must be assigned before returning; the value is never used since
            // the method always reports failure.
            alarmPlacedIndex = 0;
            return false;
        }

        /// <summary>
        /// Изменилась конфигурация грида
        /// </summary>
        public void RaiseGridConfigChanged()
        {
            
        }
    }
}
