/*
 * Final error step that holds the install error to show; GoNext raises Success to end the wizard.
 */
using System;
using Gardalor.ClientServer.LicenseInstall;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Ключ ошибки установки лицензии, предлагает закончить работу мастера установки лицензии 
    /// </summary>
    internal class ErrorOccuredVm : LicenseInstallStepVm
    {
        public Action Success;
        public Action Back;

        public LicenseInstallErrors LicenseInstallError
        { 
            get { return NotifyPropertyGet(() => LicenseInstallError); }
            set { NotifyPropertySet(() => LicenseInstallError, value); }
        }

        public ErrorOccuredVm(LicenseInstallErrors licenseInstallError)
        {
            // LicenseInstallStepConstructor reads LicenseInstallError to get the localized
            // description. CanBack is false, although GoBack still raises Back if something calls
            // it.
            LicenseInstallError = licenseInstallError;
            CanNext = true;
            CanBack = false;
        }

        public override void Dispose()
        {
            Success = null;
            Back = null;
        }        

        public override void GoNext()
        {
            if (Success != null)Success();
        }

        public override void GoBack()
        {
            if (Back != null) Back();
        }        
    }
}
