/*
 * Base for the license-install wizard step view models: a step starts its work in Run and moves on
 * through GoNext or GoBack, with CanNext and CanBack as bindable flags that each step sets, and
 * each step clears its own handlers in Dispose.
 */
using System;
using GUISDK.Helpers;

namespace Configurator.LicenseInstall
{
    internal abstract class LicenseInstallStepVm : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Both navigation flags start off, so a step must enable them itself once it is ready.
        /// </summary>
        protected LicenseInstallStepVm()
        {
            CanNext = false;
            CanBack = false;
        }

        public virtual void Run()
        {
        }

        public virtual void GoNext()
        {
        }

        public virtual void GoBack()
        {
        }

        public bool CanNext
        {
            get { return NotifyPropertyGet(() => CanNext); }
            set { NotifyPropertySet(() => CanNext, value); }
        }

        public bool CanBack
        {
            get { return NotifyPropertyGet(() => CanBack); }
            set { NotifyPropertySet(() => CanBack, value); }
        }

        public abstract void Dispose();

        /// <summary>Logs an error that a step caught (the step then reports it through its events).</summary>
        protected void BaseCatchFinallyBlock(Exception exception)
        {
            // ToString writes the full exception text, including the stack trace, at info level.
            LicenseInstallLogger.LogInfo(exception.ToString());
        }
    }
}
