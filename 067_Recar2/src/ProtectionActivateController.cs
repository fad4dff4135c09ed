/*
 * Supplies the protection layer with trial license data and identifiers, and passes trial outcomes
 * to a delegate given at construction. The License and Grdvd streams are read from resources
 * embedded in this same assembly. ProductNumber and ProductVersion return constants. Expired turns
 * the remaining time into an expired or activated state. Activation asks the delegate whether to
 * activate and, if it agrees, returns the built-in serial.
 */
using System;
using System.IO;
using System.Reflection;
using Dalledor.Diagnostics.Logs;
using Recar2.Protection;

namespace Recar2
{
    internal sealed class ProtectionActivateController : IProtectionActivateController
    {
        /// <summary>
        /// Resource names are this root plus a file name, so "trial.sdk.lic" is looked up as
        /// "Recar2.Trial.Resources.trial.sdk.lic".
        /// </summary>
        private const string ResourcesRoot = "Recar2.Trial.Resources.";
        private const string ActiveSerial = @"<ACTIVATION-SERIAL>";

        private static readonly ILog Log = LogManager.GetCurrentClassLog();


        private static Assembly ResourcesAssembly
        {
            get { return typeof (ProtectionActivateController).Assembly; }
        }

        /// <summary>
        /// GetManifestResourceStream returns null when no resource has that name, so License and
        /// Grdvd can be null; each property read opens a new stream that the caller must dispose.
        /// </summary>
        private static Stream GetResourceStream(string resourceName)
        {
            return ResourcesAssembly.GetManifestResourceStream(ResourcesRoot + resourceName);
        }


        public Stream License
        {
            get { return GetResourceStream("trial.sdk.lic"); }
        }


        public Stream Grdvd
        {
            get { return GetResourceStream("trial.sdk.grdvd"); }
        }


        public byte ProductNumber
        {
            get { return 104; }
        }


        public byte ProductVersion
        {
            get { return 0; }
        }
        private readonly TrialDelegate _trialDelegate;


        public ProtectionActivateController(TrialDelegate trialDelegate)
        {
            Dalledor.Verify.Argument.IsNotNull(trialDelegate, "trialDelegate");

            _trialDelegate = trialDelegate;
        }


        public void Expired(TimeSpan limitTime)
        {
            // Only an exact zero counts as expiry; any other value, negative included, is reported
            // as activated with that time left.
            if (limitTime == TimeSpan.Zero)
            {
                Log.Warn("Trial expired.");
                _trialDelegate(TrialState.Expired, TimeSpan.Zero);
            }
            else
            {
                // Days are rounded for the log only, e.g. 2.6 days logs "3 days left".
                Log.Debug(string.Format("Trial: {0} days left.", (int)Math.Round(limitTime.TotalDays)));
                _trialDelegate(TrialState.Activated, limitTime);
            }
        }


        public bool Activation(out string serialNumber, ref string proxyName, ref string proxyPassword)
        {
            serialNumber = string.Empty;

            // The delegate's answer alone decides the result; on refusal the serial stays empty,
            // and the proxy arguments are never changed.
            if (_trialDelegate(TrialState.NonActivate, TimeSpan.Zero))
            {
                serialNumber = ActiveSerial;
                return true;
            }
            
            return false;
        }
    }
}
