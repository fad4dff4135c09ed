using System;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Offers to resume the saved offline activation (default) or to start again (alternative).
    /// </summary>
    internal class ChoiceContinueOrStartFromBeginningVm : ChoiceDefaultOrAlternativeVm
    {
        public event Action<bool> ShouldContinue;

        public ChoiceContinueOrStartFromBeginningVm()
            : base(DialogTypes.Custom)
        {
            CanBack = false;
        }

        public override void Dispose()
        {
            base.Dispose();
            ShouldContinue = null;
        }

        public override void GoNext()
        {
            if (ShouldContinue != null) ShouldContinue(IsDefault);
        }
    }
}
