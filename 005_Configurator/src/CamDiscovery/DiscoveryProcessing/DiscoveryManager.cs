/*
 * Connects finding, verification and presentation of devices. Each device the FindingManager
 * reports goes to the VerificationManager, and each verified result is turned into a
 * CallevelGorizontDevInfo. That record is raised through CallevelGorizontDevicePresented only if
 * it passes a brand check. Start and stop act on the finder alone.
 */
using System;
using System.Linq;
using Gardalor.IpDevices.Discovery;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
    class DiscoveryManager
    {
        public event EventHandler<PresentDeviceArgs> CallevelGorizontDevicePresented;

        private readonly VerificationManager _verificationManager;
        private readonly FindingManager _findingManager;
        

        public DiscoveryManager()
        {
            // Both managers get this class's callbacks at construction, so found devices come back
            // through OnDeviceFound and verified ones through FireDevicePresentedEvent.
            _findingManager = new FindingManager(OnDeviceFound);
            _verificationManager = new VerificationManager(FireDevicePresentedEvent);
            
        }

        public void StartDiscovery()
        {
            _findingManager.StartDiscovery();
        }

        public void StopDiscovery()
        {
            _findingManager.StopDiscovery();
        }

        private void OnDeviceFound(object sender, DeviceFoundArgs deviceFoundArgs)
        {
            try
            {
                DeviceInformation deviceInformation = deviceFoundArgs.DeviceInformation;

                _verificationManager.TryToVerifyDevice(deviceInformation);
            }
            catch (Exception e)
            {
                // A failure to start verification is logged and not passed back to the finder.
                Logger.LogException(e, "Ошибка при верификации устройства {910CFF1E-4AA5-45A4-92C2-567043A12DFB}");
            }
        }

        private void FireDevicePresentedEvent(PresentationDeviceInformation presentedDeviceInformation)
        {
            var convertedDevInfo = new CallevelGorizontDevInfo(presentedDeviceInformation);

            // The delegate is copied so an unsubscribe between the null check and the call can't
            // leave a null handler. Because && stops early, the brand check and its rewrite run
            // only when someone is subscribed.
            var handler = CallevelGorizontDevicePresented;
            if (handler != null && CheckDevInfoForCALLEVEL(convertedDevInfo))
            {
                handler(this, new PresentDeviceArgs(convertedDevInfo));
            }
        }


        private bool CheckDevInfoForPishion(CallevelGorizontDevInfo presentationDeviceInformation)
        {
            return presentationDeviceInformation.DefinedBrand.Equals("Pishion", StringComparison.InvariantCultureIgnoreCase);
        }


        private bool CheckDevInfoForCALLEVEL(CallevelGorizontDevInfo presentationDeviceInformation)
        {
            // Devices reported under the AVTECH brand are shown as CALLEVEL with the F3.8 model;
            // First throws if no listed model contains "F3.8".
            if (presentationDeviceInformation.DefinedBrand.ToUpper().Contains("AVTECH"))
            {
                // The brand is set before the model because the DefinedBrand setter swaps
                // CurrentModels and resets DefinedModel; the model search then runs over the new
                // brand's list. If that brand isn't in the dictionary, the list becomes the
                // unknown-only one.
                presentationDeviceInformation.DefinedBrand = "CALLEVEL";
                presentationDeviceInformation.DefinedModel = presentationDeviceInformation.CurrentModels.First(modelName => modelName.Contains("F3.8"));
                return true;
            }
            // The comparison ignores case, so any casing of the target brand passes.
            return presentationDeviceInformation.DefinedBrand.Equals("CALLEVEL", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
