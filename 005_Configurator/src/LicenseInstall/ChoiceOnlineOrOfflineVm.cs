using System;

namespace Configurator.LicenseInstall
{
    /// <summary>Online activation (default) or offline activation (alternative) of a key.</summary>
    internal class ChoiceOnlineOrOfflineVm : ChoiceDefaultOrAlternativeVm
    {
        public event Action<ActivationTypes> SelectedOnlineOrOfflineMode;

        public ChoiceOnlineOrOfflineVm()
            : base(DialogTypes.Custom)
        {}

        public override void Dispose()
        {
            base.Dispose();
            SelectedOnlineOrOfflineMode = null;
        }

        public override void GoNext()
        {
            if (SelectedOnlineOrOfflineMode != null) SelectedOnlineOrOfflineMode(IsDefault ? ActivationTypes.Online : ActivationTypes.Offline);
        }
    }
}
