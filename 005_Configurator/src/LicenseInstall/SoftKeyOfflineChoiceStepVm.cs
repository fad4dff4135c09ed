/*
 * Two-option step for offline soft keys where the default choice raises SelectedGenerateC2V and
 * the alternative raises SelectedInstall, the reverse of the order in which the events are
 * declared.
 */
using System;

namespace Configurator.LicenseInstall
{
    internal class SoftKeyOfflineChoiceStepVm : ChoiceDefaultOrAlternativeVm
    {
        public event Action SelectedInstall;
        public event Action SelectedGenerateC2V;

        public SoftKeyOfflineChoiceStepVm() : base(DialogTypes.Custom) { }

        public override void Dispose()
        {
            base.Dispose();
            SelectedGenerateC2V = null;
            SelectedInstall = null;
        }

        public override void GoNext()
        {
            if (IsDefault)
            {
                if (SelectedGenerateC2V != null) SelectedGenerateC2V();
            }
            else
            {
                if (SelectedInstall != null) SelectedInstall();
            }
        }
    }
}
