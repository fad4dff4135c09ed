/*
 * OK/Cancel view model for the PTZ tours dialog. It loads tour view models from an
 * IPtzToursProvider during construction and wraps them in a list editor. On OK it writes the
 * editor's current tours back through the same provider before the base OK handling runs.
 */
using System.Threading.Tasks;
using GUISDK.GuiEngine;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    [View(typeof(PtzToursControl))]
    class PtzToursControlVm : ViewModelWithOkCancelOptions
    {
        private readonly IPtzToursProvider _provider;

        /// <summary>
        /// Конструктор
        /// </summary>
        public PtzToursControlVm(IPtzToursProvider provider)
            : base(Strings.Configurator.ToursControl.Header)
        {
            _provider = provider;
            var ptzTourVms = _provider.LoadTours();

            PtzToursListEditorVm = new PtzToursListEditorVm(ptzTourVms);
        }

        /// <summary>
        /// VM презентера списка обходов
        /// </summary>
        public PtzToursListEditorVm PtzToursListEditorVm
        {
            get { return NotifyPropertyGet(() => PtzToursListEditorVm); }
            set { NotifyPropertySet(() => PtzToursListEditorVm, value); }
        }

        /// <summary>
        /// Событие обработки OK
        /// </summary>
        protected override Task<bool> TryProcessOkAsync()
        {
            // Saving is skipped if the editor has been set to null, but base OK processing still
            // runs.
            if (PtzToursListEditorVm != null)
            {
                _provider.SaveTours(PtzToursListEditorVm.Tours);
            }

            return base.TryProcessOkAsync();
        }
    }
}
