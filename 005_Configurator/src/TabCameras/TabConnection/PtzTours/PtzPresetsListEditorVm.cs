/*
 * Keeps the ordered list of presets of one tour and the selected preset, and changes the list when
 * a preset raises its remove or move event. Every preset in the list, whether passed in or created
 * here, is subscribed to those events, and removal unsubscribes it. Remove and move always act on
 * SelectedPreset rather than on the preset that raised the event.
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
    class PtzPresetsListEditorVm : BaseViewModel
    {
        /// <summary>
        /// Starts with an empty list, so SelectedPreset begins as null.
        /// </summary>
        public PtzPresetsListEditorVm()
            : this(new List<PtzPresetVm>())
        {}

        /// <summary>
        /// Конструктор
        /// </summary>
        public PtzPresetsListEditorVm(IEnumerable<PtzPresetVm> tourPresets)
        {
            CreatePresetCommand = new RelayCommand(OnCreatePresetCommand);
            Presets = new ObservableCollection<PtzPresetVm>();

            foreach (var preset in tourPresets)
            {
                preset.PresetRemoved += OnPresetRemoved;
                preset.PresetMoved += OnPresetMoved;

                Presets.Add(preset);
            }

            SelectedPreset = Presets.FirstOrDefault();
        }

        /// <summary>
        /// Доступные предустановки обхода
        /// </summary>
        public ObservableCollection<PtzPresetVm> Presets { get; }

        /// <summary>
        /// Текущая выбранная предустановка
        /// </summary>
        public PtzPresetVm SelectedPreset
        {
            get { return NotifyPropertyGet(() => SelectedPreset); }
            set { NotifyPropertySet(() => SelectedPreset, value); }
        }

        /// <summary>
        /// Команда создания новой предустановки
        /// </summary>
        public ICommand CreatePresetCommand { get; }

        /// <summary>
        /// Moves the selected preset one place; with nothing selected it does nothing.
        /// </summary>
        private void OnPresetMoved(bool moveUp)
        {
            var preset = SelectedPreset;

            if (preset == null)
            {
                return;
            }

            // Moving up is ignored at index 0, and moving down is ignored at the last index. For
            // example, in a list of 3, moving the item at index 2 down does nothing.
            if (moveUp)
            {
                var presetInd = Presets.IndexOf(preset);

                if (presetInd > 0)
                {
                    Presets.Move(presetInd, presetInd - 1);
                }
            }
            else
            {
                var presetInd = Presets.IndexOf(preset);

                if (presetInd < Presets.Count - 1)
                {
                    Presets.Move(presetInd, presetInd + 1);
                }
            }
        }

        private void OnCreatePresetCommand(object obj)
        {
            // The number follows the last preset, not the largest one: with numbers 1, 5, 3 the
            // new preset gets 4, and an empty list starts at 1. The stay interval is
            // DefaultPresetStayingIntervalMs, which is 10.
            var ptzPresetVm = new PtzPresetVm(Presets.Any() ? Presets.Last().PresetNum + 1 : 1,
                                              PtzPresetVm.DefaultPresetStayingIntervalMs);

            ptzPresetVm.PresetRemoved += OnPresetRemoved;
            ptzPresetVm.PresetMoved += OnPresetMoved;

            Presets.Add(ptzPresetVm);
            // The new preset becomes the selection, so a following move or remove applies to it.
            SelectedPreset = ptzPresetVm;
        }

        private void OnPresetRemoved()
        {
            var preset = SelectedPreset;

            if (preset == null)
            {
                return;
            }

            preset.PresetRemoved -= OnPresetRemoved;
            preset.PresetMoved -= OnPresetMoved;

            // The new selection is found before Remove, while the preset is still in the list. The
            // next item is preferred, and the previous one is used when NextOrDefault gives null.
            var presetToSelect = Presets.NextOrDefault(preset) ?? Presets.PreviousOrDefault(preset);

            Presets.Remove(preset);
            SelectedPreset = presetToSelect;
        }
    }
}
