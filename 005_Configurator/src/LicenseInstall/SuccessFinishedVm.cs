using System;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Ключ окончания установки лицензии, предлал закончить работу мастера установки лицензии
    /// </summary>
    internal class SuccessFinishedVm : LicenseInstallStepVm
    {
        public Action Success;

        /// <summary>
        /// Only Next is enabled, and it raises Success.
        /// </summary>
        public SuccessFinishedVm()
        {
            CanNext = true;
        }

        public override void Dispose()
        {
            Success = null;
        }        

        public override void GoNext()
        {
            if (Success != null)Success();
        }        
    }
}
