using GUISDK;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// Настройка обхода
    /// </summary>
    class ConfigurePtzTourVm
    {
        /// <summary>
        /// Pairs a tour with the context menu action that started its configuration; both
        /// references are stored as given.
        /// </summary>
        public ConfigurePtzTourVm(ContextMenuAction contextMenuAction, PtzTourVm ptzTourVm)
        {
            ContextMenuAction = contextMenuAction;
            PtzTourVm = ptzTourVm;
        }

        /// <summary>
        /// Действие, инициирующее настройку обхода
        /// </summary>
        public ContextMenuAction ContextMenuAction { get; }

        /// <summary>
        /// VM настраиваемого обхода
        /// </summary>
        public PtzTourVm PtzTourVm { get; }
    }
}
