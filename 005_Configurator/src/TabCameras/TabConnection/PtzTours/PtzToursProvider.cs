/*
 * Converts between the PTZ tours stored in CameraFeaturesSettings and the tour view models.
 * LoadTours builds a PtzTourVm with its preset list for each stored tour. SaveTours rebuilds
 * stored tours from the view models and replaces the whole settings list with them. Enum values
 * are converted by cast, so the two enums are matched by numeric value.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Tour;
using System.Linq;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// Поставщик для PTZ-обходов
    /// </summary>
    class PtzToursProvider : IPtzToursProvider
    {
        private readonly CameraFeaturesSettings _settings;
        /// <summary>
        /// Used when a tour's resume timeout is null at save time.
        /// </summary>
        private const int DefaultResumeTourTimeout = 30;

        /// <summary>
        /// Создать экземпляр класса поставщика для PTZ-обходов
        /// </summary>
        public PtzToursProvider(CameraFeaturesSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Загрузить PTZ-обходы
        /// </summary>
        public IEnumerable<PtzTourVm> LoadTours()
        {
            var ptzTourVms = new List<PtzTourVm>();
            var tours = _settings.PtzTours;

            // The early return gives the same empty list that the loop would produce.
            if (!tours.Any())
            {
                return ptzTourVms;
            }

            foreach (var ptzTour in tours)
            {
                var presets = new List<PtzPresetVm>();
                foreach (var state in ptzTour.States)
                {
                    var ptzPresetVm = new PtzPresetVm(state.PresetNum, state.StayingInterval);
                    presets.Add(ptzPresetVm);
                }

                var ptzPresetsListEditorVm = new PtzPresetsListEditorVm(presets);
                // ContinueType is cast numerically to ResumeTourFromPosition, and
                // ContinueAfterTime becomes the initial timeout that the view model validates.
                var ptzTourVm = new PtzTourVm(ptzTour.Name,
                                              ptzPresetsListEditorVm,
                                              ptzTour.ContinueAfterUserPTZ,
                                              (ResumeTourFromPosition)ptzTour.ContinueType,
                                              ptzTour.ContinueAfterTime);

                ptzTourVms.Add(ptzTourVm);
            }

            return ptzTourVms;
        }

        /// <summary>
        /// Сохранить PTZ-обходы
        /// </summary>
        public void SaveTours(IEnumerable<PtzTourVm> tourVms)
        {
            var generatorTours = new List<PtzTour>();
            foreach (var ptzTourVm in tourVms)
            {
                var tour = new PtzTour(ptzTourVm.TourName)
                {
                    ContinueAfterUserPTZ = ptzTourVm.ResumeTourAfterUserActions,
                    ContinueType = (PtzTourContinueType)ptzTourVm.ResumeTourFromPosition,
                    ContinueAfterTime = ptzTourVm.ResumeTourTimeout ?? DefaultResumeTourTimeout
                };
                // The tour is added before its states, so a tour with no presets is still saved
                // when the loop continues below.
                generatorTours.Add(tour);

                var presetVms = ptzTourVm.PresetsListEditorVm.Presets;
                if (!presetVms.Any())
                {
                    continue;
                }

                foreach (var presetVm in presetVms)
                {
                    var preset = new PtzTourState(presetVm.PresetNum, presetVm.PresetStayingIntervalMs);
                    tour.AddState(preset);
                }
            }

            // Assigning a new list replaces every stored tour, so tours removed in the editor are
            // dropped.
            _settings.PtzTours = generatorTours;
        }
    }
}
