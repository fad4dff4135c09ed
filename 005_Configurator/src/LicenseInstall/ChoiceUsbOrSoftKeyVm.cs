/*
 * Two-option step that maps the default choice to LicenseKeyTypes.UsbKey and the alternative to
 * LicenseKeyTypes.SoftKey, and reports the result through SelectedKeyType.
 */
using System;
using Gardalor.ClientServer.LicenseInstall;

namespace Configurator.LicenseInstall
{
    internal class ChoiceUsbOrSoftKeyVm : ChoiceDefaultOrAlternativeVm
    {
        public event Action<LicenseKeyTypes> SelectedKeyType;

        /// <summary>
        /// This property is only stored and change-notified here; GoNext does not read it.
        /// </summary>
        public bool IsOfflineModeSelected
        { 
            get { return NotifyPropertyGet(() => IsOfflineModeSelected); } 
            set { NotifyPropertySet(() => IsOfflineModeSelected, value); }
        }

        public ChoiceUsbOrSoftKeyVm()
            : base(DialogTypes.Custom)
        {}

        public override void Dispose()
        {
            base.Dispose();
            SelectedKeyType = null;
        }

        public override void GoNext()
        {
            if (SelectedKeyType != null) SelectedKeyType(IsDefault ? LicenseKeyTypes.UsbKey : LicenseKeyTypes.SoftKey);
        }
    }
}
