/*
 * Holds the editable settings of one archive thinning layer as nullable values bound to the UI. It
 * raises SettingsChanged whenever any of the three values actually changes, so a listener can
 * react to edits without watching each property.
 */
using System;
using GUISDK.Helpers;
using Gardalor.Config;

namespace Configurator.TabCameras.TabArchive
{
    /// <summary>
    /// Данные о настройках уровня разрежения архива
    /// </summary>
    public class ArchiveThinningLayerSettingsVm : BaseViewModel, IArchiveLayerThinningSettings
    {
        /// <summary>
        /// Событие изменения настроек
        /// </summary>
        public event Action SettingsChanged;

        /// <summary>
        /// All three values start as null, so a new layer reports no enabled flag, depth or frame
        /// rate until one is assigned.
        /// </summary>
        public ArchiveThinningLayerSettingsVm()
        {
            LayerEnabled = null;
            NullableMaxDeepnessInDays = null;
            NullableRequiredFps = null;
        }

        /// <summary>
        /// Включить уровень
        /// </summary>
        public bool? LayerEnabled
        {
            get { return NotifyPropertyGet(() => LayerEnabled); }
            set
            {
                // Nullable comparison: assigning the same value, including null over null, returns
                // before any notification, so SettingsChanged fires only on a real change.
                if (value == LayerEnabled)
                {
                    return;
                }
                NotifyPropertySet(() => LayerEnabled, value);
                // Raised after the new value is stored, so handlers that read the property see the
                // updated value.
                SettingsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Глубина уровня в днях
        /// </summary>
        public double? NullableMaxDeepnessInDays
        {
            get { return NotifyPropertyGet(() => NullableMaxDeepnessInDays); }
            set
            {
                if (value == NullableMaxDeepnessInDays)
                {
                    return;
                }
                NotifyPropertySet(() => NullableMaxDeepnessInDays, value);
                SettingsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Необходимый Fps
        /// </summary>
        public double? NullableRequiredFps
        {
            get { return NotifyPropertyGet(() => NullableRequiredFps); }
            set
            {
                if (value == NullableRequiredFps)
                {
                    return;
                }
                NotifyPropertySet(() => NullableRequiredFps, value);
                SettingsChanged?.Invoke();
            }
        }
    }
}
