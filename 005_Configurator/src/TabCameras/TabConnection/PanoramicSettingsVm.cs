/*
 * Lets the user turn a camera's panoramic mode on or off, pick one of the modes the device type
 * supports and set an area number for modes that take one. The chosen mode is written into the
 * shared CameraFeaturesSettings. Setters cascade into each other: the selection index sets
 * CurrentPanoramicMode, which updates the area number text, and the on/off flag runs
 * IsPanoramicCameraActiveChanged. Most setters raise TestableSettingsChanged, so one user change
 * can raise it several times.
 */
using System;
using System.Linq;
using Gardalor;
using System.Collections.ObjectModel;
using System.Globalization;
using GUISDK.Helpers;
using Localization;
using Gardalor.RealTimeFrameProviding;

namespace Configurator.TabCameras.TabConnection
{
    class PanoramicSettingsVm : BaseViewModel
    {
        readonly IDeviceInfoProvider _deviceInfoProvider;
        readonly BasicCameraSettingsVm _basicCameraSettingsVm;
        readonly CameraFeaturesSettings _cameraFeaturesSettings;

        public event Action TestableSettingsChanged;

        PanoramicModeAreaNumber _panoramicMode;

        public bool SupportsPanoramicModeChange
        {
            get { return NotifyPropertyGet(() => SupportsPanoramicModeChange); }
            set { NotifyPropertySet(() => SupportsPanoramicModeChange, value); }
        }

        public bool IsPanoramicModeOn
        {
            get { return NotifyPropertyGet(() => IsPanoramicModeOn); }
            set
            {
                NotifyPropertySet(() => IsPanoramicModeOn, value);
                IsPanoramicCameraActiveChanged();

                TestableSettingsChanged?.Invoke();
            }
        }

        public bool IsPanoramicModeEnabled
        {
            get { return NotifyPropertyGet(() => IsPanoramicModeEnabled); }
            set { NotifyPropertySet(() => IsPanoramicModeEnabled, value); }
        }

        public string AreaNumber
        {
            get { return NotifyPropertyGet(() => AreaNumber); }
            set
            {
                NotifyPropertySet(() => AreaNumber, value);
                // Only an area-number mode stores the number; int.TryParse overwrites the initial
                // 1, so text that does not parse stores 0, while "3" stores 3.
                if (CurrentPanoramicMode is PanoramicModeAreaNumber mode)
                {
                    var valid = 1;
                    int.TryParse(value, out valid);
                    mode.AreaNumber = valid;
                }

                TestableSettingsChanged?.Invoke();
            }
        }

        public bool AreaNumberEnabled
        {
            get { return NotifyPropertyGet(() => AreaNumberEnabled); }
            set { NotifyPropertySet(() => AreaNumberEnabled, value); }
        }

        public bool AreaNumbersAreSupported
        {
            get { return NotifyPropertyGet(() => AreaNumbersAreSupported); }
            set { NotifyPropertySet(() => AreaNumbersAreSupported, value); }
        }

        public ObservableCollection<PanoramicModeItem> PanoramicModeList
        {
            get { return NotifyPropertyGet(() => PanoramicModeList); }
            set { NotifyPropertySet(() => PanoramicModeList, value); }
        }

        public int PanoramicModeIndex
        {
            get { return NotifyPropertyGet(() => PanoramicModeIndex); }
            set
            {
                NotifyPropertySet(() => PanoramicModeIndex, value);
                PanoramicModeSelectionChanged();

                TestableSettingsChanged?.Invoke();
            }
        }

        public PanoramicSettingsVm(IDeviceInfoProvider deviceInfoProvider,
            CameraFeaturesSettings cameraFeaturesSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _basicCameraSettingsVm = basicCameraSettingsVm;
            _deviceInfoProvider = deviceInfoProvider;
            _cameraFeaturesSettings = cameraFeaturesSettings;

            // An empty device type id leaves the list and current mode untouched.
            if(basicCameraSettingsVm.DevTypeId == Guid.Empty)
                return;
            IsPanoramicModeEnabled = _deviceInfoProvider.PanoramicModesAreSupported(basicCameraSettingsVm.DevTypeId);
            if (IsPanoramicModeEnabled)
            {
                RefreshPanoramicMode();
            }
            else
            {
                CurrentPanoramicMode = null;
            }
        }

        public PanoramicMode CurrentPanoramicMode
        {
            get { return NotifyPropertyGet(() => CurrentPanoramicMode); }
            set
            {

                NotifyPropertySet(() => CurrentPanoramicMode, value);
                // Mirrors the mode into the feature settings, so setting null clears the saved
                // mode.
                _cameraFeaturesSettings.PanoramicMode = CurrentPanoramicMode;
                if (value is PanoramicModeAreaNumber referenceMode)
                {
                    // Shows the mode's own number; the AreaNumber setter then writes that same
                    // number back into the mode.
                    AreaNumber = referenceMode.AreaNumber.ToString();
                }

                TestableSettingsChanged?.Invoke();
            }
        }

        void RefreshPanoramicMode()
        {
            // The existing collection is cleared rather than replaced, and index -1 runs the
            // deselect branch, which disables the area number field and resets it to 1.
            if (PanoramicModeList == null)
                PanoramicModeList = new ObservableCollection<PanoramicModeItem>();
            PanoramicModeList.Clear();
            PanoramicModeIndex = -1;

            var modes = _deviceInfoProvider.GetPanoramicModes(_basicCameraSettingsVm.DevTypeId);
            if (modes == null || modes.Length == 0)
                return;

            var supportsNumbers = modes.Any(panoramicMode => panoramicMode is PanoramicModeAreaNumber);
            // Change is offered when there is a choice between modes or a number to set: a single
            // plain mode gives false, a single area-number mode gives true.
            SupportsPanoramicModeChange = modes.Length > 1 || supportsNumbers;
            AreaNumberEnabled = false;

            var currentMode = _cameraFeaturesSettings.PanoramicMode;

            var exists = false;
            for (var i = 0; i < modes.Length; i++)
            {
                var panType = LocalizationManager.Instance.LocalizationProvider.Translate(modes[i].NewName) ?? modes[i].NewName;
                // A mode whose name is empty stops the loop, so that mode and every mode after it
                // are left out of the list.
                if (string.IsNullOrEmpty(panType))
                    break;
                if (modes[i] is PanoramicModeAreaNumber)
                {
                    // The area-number entry becomes a new mode numbered 1 when nothing is saved,
                    // or the saved mode itself when that is also an area-number mode, so the
                    // Equals check below can match it and its number survives.
                    if (currentMode == null)
                    {
                        modes[i] = new PanoramicModeAreaNumber(1);
                    }
                    else if (currentMode is PanoramicModeAreaNumber)
                    {
                        modes[i] = currentMode;
                    }

                }
                var item = new PanoramicModeItem(panType, modes[i]);
                PanoramicModeList.Add(item);
                var index = PanoramicModeList.Count - 1;
                // Selecting the index makes that mode current through
                // PanoramicModeSelectionChanged, which writes it back to the feature settings.
                if (currentMode != null && modes[i].Equals(currentMode))
                {
                    PanoramicModeIndex = index;
                    exists = true;
                }
            }

            // When no listed mode matches the saved one, turning the flag off clears the current
            // mode and, where mode change is supported, resets the selection.
            IsPanoramicModeOn = exists;
            AreaNumbersAreSupported = supportsNumbers;
            // With one plain mode there is no list to choose from, so the on/off flag simply
            // follows whether a mode is current.
            if (!SupportsPanoramicModeChange)
            {
                if (CurrentPanoramicMode != null)
                {
                    IsPanoramicModeOn = true;
                    AreaNumberEnabled = CurrentPanoramicMode is PanoramicModeAreaNumber;
                }
                else
                {
                    AreaNumber = 1.ToString(CultureInfo.InvariantCulture);
                    IsPanoramicModeOn = false;
                    AreaNumberEnabled = false;
                }
            }
        }

        void IsPanoramicCameraActiveChanged()
        {
            // Turning on picks the first entry when no mode is current. Turning off clears the
            // mode, resets the area number to 1, and then either deselects the list or disables
            // the area number field, depending on whether mode change is supported.
            if (IsPanoramicModeOn)
            {
                if (!SupportsPanoramicModeChange)
                {
                    if (_panoramicMode == null)
                    {
                        _panoramicMode = new PanoramicModeAreaNumber(1);
                    }
                    if (CurrentPanoramicMode == null && PanoramicModeList?.Count > 0)
                        PanoramicModeIndex = 0;
                    AreaNumberEnabled = true;
                }
                else
                {
                    if (CurrentPanoramicMode == null)
                        PanoramicModeIndex = 0;
                }
            }
            else
            {
                CurrentPanoramicMode = null;
                AreaNumber = 1.ToString(CultureInfo.InvariantCulture);
                if (SupportsPanoramicModeChange)
                {
                    PanoramicModeIndex = -1;
                }
                else
                {
                    AreaNumberEnabled = false;
                }
            }
        }

        void PanoramicModeSelectionChanged()
        {
            // Index -1 means nothing is selected; otherwise the item's mode becomes current, and
            // the area number field is enabled only for an area-number mode.
            if (PanoramicModeIndex != -1)
            {
                var mode = PanoramicModeList[PanoramicModeIndex].PanoramicMode;
                CurrentPanoramicMode = mode;
                AreaNumberEnabled = mode is PanoramicModeAreaNumber;
            }
            else
            {
                AreaNumberEnabled = false;
                AreaNumber = 1.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
