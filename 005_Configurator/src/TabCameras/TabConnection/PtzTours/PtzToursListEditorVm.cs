/*
 * Keeps the collection of tours and the selected tour, adds new tours with numbered default names,
 * and removes a tour when that tour raises its delete event. Every tour passed in or created here
 * is subscribed to DeletePtzTourExecuted, which leads to RemoveTour.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Gardalor.GUI;
using Configurator.Common;
using GUISDK.Helpers;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// VM редактора списка обходов
    /// </summary>
    class PtzToursListEditorVm : BaseViewModel
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public PtzToursListEditorVm(IEnumerable<PtzTourVm> tours)
        {
            // The incoming tours are copied into a new observable collection before being
            // subscribed.
            Tours = new ObservableCollection<PtzTourVm>(tours);
            foreach (var ptzTourVm in Tours)
            {
                ptzTourVm.DeletePtzTourExecuted += OnDeletePtzTourExecuted;
            }

            CreateTourCommand = new RelayCommand(OnCreateTourCommand);
            SelectedTour = Tours.FirstOrDefault();
        }

        /// <summary>
        /// Доступные PTZ-обходы
        /// </summary>
        public ObservableCollection<PtzTourVm> Tours { get; }

        /// <summary>
        /// Текущий выбранный PTZ-обход
        /// </summary>
        public PtzTourVm SelectedTour
        {
            get { return NotifyPropertyGet(() => SelectedTour); }
            set { NotifyPropertySet(() => SelectedTour, value); }
        }

        /// <summary>
        /// Команда создания нового обхода
        /// </summary>
        public ICommand CreateTourCommand { get; private set; }

        private void RemoveTour(PtzTourVm ptzTourVm)
        {
            // Removes the tour that was passed in. The next neighbour becomes the selection, or
            // the previous one when there is no next, and both are looked up before Remove.
            var tourToSelect = Tours.NextOrDefault(ptzTourVm) ?? Tours.PreviousOrDefault(ptzTourVm);
            Tours.Remove(ptzTourVm);
            SelectedTour = tourToSelect;
        }

        private void OnCreateTourCommand(object obj)
        {
            var newTourString = Localization.Strings.Configurator.ToursControl.NewTourDefaultName;
            // The number is the count plus one, so names can repeat after deletions: with tours
            // numbered 1 to 3, deleting the first leaves a count of 2, and the new tour is
            // numbered 3 again.
            var tourName = $"{newTourString} {Tours.Count + 1}";

            var ptzTourVm = new PtzTourVm(tourName);
            ptzTourVm.DeletePtzTourExecuted += OnDeletePtzTourExecuted;

            Tours.Add(ptzTourVm);
            SelectedTour = ptzTourVm;
        }

        private void OnDeletePtzTourExecuted(PtzTourVm ptzTourVm)
        {
            RemoveTour(ptzTourVm);
        }
    }
}
