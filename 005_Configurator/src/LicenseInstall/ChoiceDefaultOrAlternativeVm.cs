/*
 * Base view model for two-option wizard steps: the user toggles IsDefault or IsAlternative, GoNext
 * calls SelectedDefault or SelectedAlternative depending only on IsDefault, and GoBack calls Back.
 * Subclasses override GoNext to raise their own events, and they can override StatusChanged to
 * react to each option change.
 */
using System;

namespace Configurator.LicenseInstall
{
    internal class ChoiceDefaultOrAlternativeVm : LicenseInstallStepVm
    {
        public readonly DialogTypes DialogType;
        public string KeyIdStr;

        public enum DialogTypes
        {
            Custom,
            FoundUsbKeyActivated,
            FoundSoftKeyActivated,
            FoundUsbKeyNonActivated,
            FoundSoftKeyNonActivated
        }

        public bool IsDefault
        {
            get { return NotifyPropertyGet(() => IsDefault); }
            set
            {
                NotifyPropertySet(() => IsDefault, value);
                StatusChanged();
            }
        }

        public bool IsAlternative
        {
            get { return NotifyPropertyGet(() => IsAlternative); }
            set
            {
                NotifyPropertySet(() => IsAlternative, value);
                StatusChanged();
            }
        }

        public Action SelectedDefault;
        public Action SelectedAlternative;
        public Action Back;

        public ChoiceDefaultOrAlternativeVm(DialogTypes dialogType, string keyIdStr = "")
        {
            DialogType = dialogType;
            KeyIdStr = keyIdStr;
            // Both navigation directions are enabled and the default option starts selected;
            // setting IsDefault here already calls the virtual StatusChanged, so an override runs
            // before a derived constructor body.
            CanNext = true;
            CanBack = true;
            IsDefault = true;
        }

        public override void Dispose()
        {
            SelectedDefault = null;
            SelectedAlternative = null;
            Back = null;
        }        

        public override void GoNext()
        {
            // IsAlternative is never read here: if both flags are false, the alternative handler
            // still runs.
            var handler = IsDefault ? SelectedDefault : SelectedAlternative;
            if (handler != null) handler();
        }

        public override void GoBack()
        {
            if (Back != null) Back();
        }

        protected virtual void StatusChanged()
        {}
    }
}
