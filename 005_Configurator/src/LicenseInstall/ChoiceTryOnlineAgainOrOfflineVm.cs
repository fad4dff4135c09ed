/*
 * Two-option step where the default choice raises SelectedTryOnlineAgain and the alternative
 * raises SelectedOffline; Dispose clears these events after the base handlers.
 */
using System;

namespace Configurator.LicenseInstall
{
    internal class ChoiceTryOnlineAgainOrOfflineVm : ChoiceDefaultOrAlternativeVm
    {
        public event Action SelectedTryOnlineAgain;
        public event Action SelectedOffline;

        public ChoiceTryOnlineAgainOrOfflineVm()
            : base(DialogTypes.Custom)
        {}

        public override void Dispose()
        {
            base.Dispose();
            SelectedTryOnlineAgain = null;
            SelectedOffline = null;
        }

        public override void GoNext()
        {
            // This override does not call the inherited SelectedDefault and SelectedAlternative
            // actions.
            if(IsDefault)
            {
                if (SelectedTryOnlineAgain != null) SelectedTryOnlineAgain();
            }
            else
            {
                if (SelectedOffline != null) SelectedOffline();
            }
        }
    }
}
