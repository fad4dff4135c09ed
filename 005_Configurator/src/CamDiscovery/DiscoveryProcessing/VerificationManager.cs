/*
 * Turns raw device reports from the finders into one record per IP address and announces each new
 * or improved record through the callback given to the constructor. For each report, the
 * verificators registered for the reporting finder type are asked in turn to identify the device.
 * The result is then compared with any record already stored for that address: it replaces the
 * record when stronger, and otherwise its extra parameters and ONVIF data are merged into it.
 * Reports from link-local addresses are never stored; they only attach their address to a stored
 * device with the same Mac parameter. All of this runs under one lock, so concurrent finder
 * callbacks are handled one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Gardalor;
using Gardalor.IpDevices.Discovery;
using Gardalor.IpDevices.Registration;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
    /// <summary>
    /// Обрабатывает сырые данные о найденных в сети устройствах. Выполняет их верификацию и определение устройств
    /// </summary>
    internal class VerificationManager
    {
        #region Consts
        private const string PresentedMergedDeviceLoggerName = "CamDiscoveryPresentedMergedDevices";
        private const string FoundedDeviceLoggerName = "CamDiscoveryFoundedDevices";
        /// <summary>
        /// Brand name that marks a result from the generic ONVIF verificator; it is compared
        /// ignoring case.
        /// </summary>
        private const string OnvifVerifiedBrandName = "onvif";
        #endregion


        #region Fields
        /// <summary>
        /// Коллекция верифицированных устройств, которые показываются в программе. IpAddress->VerifiedDeviceInformation
        /// </summary>
        private readonly Dictionary<string, VerifiedDeviceInformation> _verifiedDevices = new Dictionary<string, VerifiedDeviceInformation>();
        
        /// <summary>
        /// Коллекция верификаторов всех камер.
        /// Structure: [FinderType -> VerificatorWrapper]
        /// </summary>
        private readonly List<Dictionary<Type, VerificatorWrapper>> _verificatorsSets = new List<Dictionary<Type, VerificatorWrapper>>();

        /// <summary>
        /// Объект синхронизации
        /// </summary>
        private readonly object _defineProcessingLocker = new object();

        private readonly IMcLogger _foundedDeviceLogger;

        private readonly IMcLogger _presentedMergedDeviceLogger;

        /// <summary>
        /// Receives each presented device; it is invoked while the processing lock is held.
        /// </summary>
        private readonly Action<PresentationDeviceInformation> _fireDevicePresented = null;
        #endregion

        #region Ctor

        /// <summary>
        /// Builds one dictionary per discovery kit, mapping each finder type to a wrapper holding
        /// that kit's verificator, credentials, brand and model. A wrapper's Index is the tool's
        /// position in its kit, so earlier tools get lower indexes. A kit that lists the same
        /// finder type twice makes Dictionary.Add throw.
        /// </summary>
        public VerificationManager(Action<PresentationDeviceInformation> fireDevicePresented)
        {
            _presentedMergedDeviceLogger = Logger.CreateLogger(PresentedMergedDeviceLoggerName);
            _foundedDeviceLogger = Logger.CreateLogger(FoundedDeviceLoggerName);
            _fireDevicePresented = fireDevicePresented;
            //Fill verificators
            foreach (var registerInfo in PluginManager.GetInstance().DeviceTypes.Values)
            {
                if (registerInfo.GetDiscoveryKit != null)
                {
                    var kit = registerInfo.GetDiscoveryKit();
                    if (kit != null)
                    {
                        NetworkCredential authInfo = kit.AuthInformation;
                        var verificatorsDictionary = new Dictionary<Type, VerificatorWrapper>();
                        int index = 0;
                        foreach (DiscoveryToolsContainer tool in kit.GetTools())
                        {
                            Type finderType = tool.Finder.GetType();
                            verificatorsDictionary.Add(finderType,
                                new VerificatorWrapper(finderType, tool.Verificator, authInfo, registerInfo.DevTypeBrandName, registerInfo.DeviceTypeGuid, index));
                            index++;
                        }
                        _verificatorsSets.Add(verificatorsDictionary);
                    }
                }
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Пытается объединить информацию об устройстве и если во время объединения не было выполнено слияния, то возвращает false
        /// </summary>
        /// <param name="destVerifiedDeviceInformation">Верифицированное устройство, к которому пытаются слить информацию</param>
        /// <param name="srcVerifiedDeviceInformation">Верифицированное устройство, информация от котрого сливается</param>
        /// <returns></returns>
        private bool CheckAndMergeAdditionalParameters(VerifiedDeviceInformation destVerifiedDeviceInformation, VerifiedDeviceInformation srcVerifiedDeviceInformation)
        {
            DeviceInformation destDeviceInfo = destVerifiedDeviceInformation.DeviceInformation;
            DeviceInformation srcDeviceInfo = srcVerifiedDeviceInformation.DeviceInformation;

            if (srcDeviceInfo.AdditionalParameters == null)
            {
                return false;
            }

            if (destDeviceInfo.AdditionalParameters == null)
            {
                // The destination takes the source dictionary object itself, so both records then
                // hold the same instance.
                destDeviceInfo.AdditionalParameters = srcDeviceInfo.AdditionalParameters;
                return true;
            }
            // This counts as nothing new when every source key is already present, even if the
            // values differ; only new keys count as a merge.
            if (srcDeviceInfo.AdditionalParameters.Keys.All(x => destDeviceInfo.AdditionalParameters.ContainsKey(x)))
            {
                return false;
            }
            // Union keeps destination pairs first, and taking the first value per key lets the
            // destination win on conflicts. Example: destination {Mac:A} and source {Mac:B, Fw:1}
            // give {Mac:A, Fw:1}.
            destDeviceInfo.AdditionalParameters = destDeviceInfo.AdditionalParameters.Union(srcDeviceInfo.AdditionalParameters).ToLookup(pair => pair.Key, pair => pair.Value).ToDictionary(group => group.Key, group => group.First());
            return true;
        }

        /// <summary>
        /// Пытается верифицировать устройство
        /// </summary>
        /// <param name="deviceInformation">Введорматция об обнаруженном устройстве, котоырое необходимо верифицировать</param>
        public void TryToVerifyDevice(DeviceInformation deviceInformation)
        {
            // One lock covers identification, the stored map and presentation, so reports from
            // concurrent finder tasks are processed strictly one after another.
            lock (_defineProcessingLocker)
            {
                // Only verificators registered for the finder type that produced this report take
                // part.
                IEnumerable<VerificatorWrapper> verifiactors = GetVerificators(deviceInformation.FinderType);
                var newVerifiedDeviceInformation = new VerifiedDeviceInformation(deviceInformation);
                foreach (VerificatorWrapper verificatorWrapper in verifiactors)
                {
                    VerificationType verifyResult = verificatorWrapper.Verificator.IdentifyDevice(deviceInformation);

                    if (verifyResult == VerificationType.NotDetected)
                    {
                        continue;
                    }
                    // Each detecting verificator overwrites index, level and brand, so without a
                    // Verified result the last NotVerified one in order is kept. If no verificator
                    // detects the device, the record stays NotDetected with no brand.
                    newVerifiedDeviceInformation.Index = verificatorWrapper.Index;
                    newVerifiedDeviceInformation.VerificationType = verifyResult;

                    newVerifiedDeviceInformation.InitializeFromDefineWrapper(verificatorWrapper);
                    if (verifyResult == VerificationType.Verified)
                    {
                        // A Verified result is final, and later verificators are not asked.
                        break;
                    }
                }
                
                _foundedDeviceLogger.LogDebug(newVerifiedDeviceInformation.ToString());
                // Link-local reports are matched to an already stored device by its Mac parameter
                // and are never stored under their own address.
                if (IpHelper.IsLinkLocalAddress(newVerifiedDeviceInformation.DeviceInformation.IpAddress))
                {
                    // Without a Mac parameter there is nothing to match on, and the report is
                    // dropped.
                    if (newVerifiedDeviceInformation.DeviceInformation.AdditionalParameters == null ||  !newVerifiedDeviceInformation.DeviceInformation.AdditionalParameters.TryGetValue("Mac", out string macAddress))
                    {
                        return;
                    }
                    // Mac values are compared ignoring case, and the first matching stored device
                    // is used.
                    var addressLocalVerifiedDeviceInformation = _verifiedDevices.Values.Where(x => { return x.DeviceInformation.AdditionalParameters != null && x.DeviceInformation.AdditionalParameters.ContainsKey("Mac"); })
                        .FirstOrDefault(x => { return String.Compare(x.DeviceInformation.AdditionalParameters["Mac"], macAddress, StringComparison.InvariantCultureIgnoreCase) == 0; });

                    if (addressLocalVerifiedDeviceInformation != null)
                    {
                        addressLocalVerifiedDeviceInformation.LinkLocalAddress = newVerifiedDeviceInformation.DeviceInformation.IpAddress;
                        // The matched device is presented again so its new link-local address
                        // becomes visible.
                        PresentDevice(addressLocalVerifiedDeviceInformation);
                    }

                    return;
                }

                if (_verifiedDevices.TryGetValue(deviceInformation.IpAddress, out VerifiedDeviceInformation currentVerifiedDeviceInformation))
                {
                    //если новое устройство важнее верифицированного, то обновляем, записываем и представляем
                    if (CheckIfNeedToRepresentDevice(currentVerifiedDeviceInformation, newVerifiedDeviceInformation))
                    {
                        // The merges run with the new record as destination, so its own values win
                        // and the old record only fills in missing keys and ONVIF data.
                        CheckAndMergeAdditionalParameters(newVerifiedDeviceInformation, currentVerifiedDeviceInformation);
                        CheckAndMergeOnvifInformation(newVerifiedDeviceInformation, currentVerifiedDeviceInformation);
                        _verifiedDevices[deviceInformation.IpAddress] = newVerifiedDeviceInformation;
                        PresentDevice(newVerifiedDeviceInformation);

                        return;
                    }

                    // Non-short-circuit OR: both the parameter merge and the ONVIF merge always run
                    // for this report.
                    if (CheckAndMergeAdditionalParameters(currentVerifiedDeviceInformation, newVerifiedDeviceInformation)
                        | CheckAndMergeOnvifInformation(currentVerifiedDeviceInformation, newVerifiedDeviceInformation))
                    {
                        // The record is presented again only when at least one of the merges
                        // actually added something.
                        PresentDevice(currentVerifiedDeviceInformation);
                    }

                    //все остальное игнорируем
                    return;
                }
                //если устройства нет, то записываем и представляем
                _verifiedDevices.Add(deviceInformation.IpAddress, newVerifiedDeviceInformation);
                // The first report for an address is stored and presented whatever its
                // verification level, even NotDetected.
                PresentDevice(newVerifiedDeviceInformation);
            }
        }

        /// <summary>
        /// Возвращает верификаторы. отсортированые по приоритету.
        /// </summary>
        /// <param name="finderType">Тип сканера</param>
        /// <returns></returns>
        private IEnumerable<VerificatorWrapper> GetVerificators(Type finderType)
        {
            // Takes this finder type's wrapper from each kit that has one and orders the wrappers
            // by their verificator objects, using the default comparer. TryToVerifyDevice asks
            // them in this order.
            return (from verificationSet in _verificatorsSets where verificationSet.ContainsKey(finderType) select verificationSet[finderType]).ToList().OrderBy(wrapper => wrapper.Verificator);
        }

        private PresentationDeviceInformation CreatePresentationDevice(VerifiedDeviceInformation verifiedDeviceInformation)
        {
            var presentationDeviceInformation = new PresentationDeviceInformation(verifiedDeviceInformation);
            // Subnet membership is computed anew for each presentation, so it reflects the
            // machine's interfaces at that moment.
            presentationDeviceInformation.IsFromAnotherSubnet = IPAddressHelper.IsFromAnotherSubnet(presentationDeviceInformation.IpAddress);
            return presentationDeviceInformation;
        }

        private void PresentDevice(VerifiedDeviceInformation verifiedDeviceInformation)
        {
            PresentationDeviceInformation presentingDeviceInformation = CreatePresentationDevice(verifiedDeviceInformation);
            _presentedMergedDeviceLogger.LogDebug(verifiedDeviceInformation.ToString());
            // Invoked synchronously on the thread handling the report, while the processing lock
            // is still held, so later reports wait until it returns.
            _fireDevicePresented.Invoke(presentingDeviceInformation);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Пытается соединить информацию об ONVIF в верифицированном устройстве.
        /// </summary>
        /// <param name="dstVerifiedDeviceInformation">Верифицированное устройство, к которому пытаются слить информацию</param>
        /// <param name="srcVerifiedDeviceInformation">Верифицированное устройство, информация от котрого сливается</param>
        /// <returns>True в случае удачного соединения информации, иначе False</returns>
        private bool CheckAndMergeOnvifInformation(VerifiedDeviceInformation dstVerifiedDeviceInformation, VerifiedDeviceInformation srcVerifiedDeviceInformation)
        {
            DeviceInformation destDeviceInfo = dstVerifiedDeviceInformation.DeviceInformation;
            DeviceInformation sourceDeviceInfo = srcVerifiedDeviceInformation.DeviceInformation;
            //если onvif не поддерживается источником или уже поддерживается назначением
            if (!sourceDeviceInfo.SupportsOnvif || destDeviceInfo.SupportsOnvif)
            {
                return false;
            }

            destDeviceInfo.SupportsOnvif = destDeviceInfo.SupportsOnvif || sourceDeviceInfo.SupportsOnvif;
            // The source's ONVIF port replaces any port the destination holds under that key; if
            // the source has none, the destination's ports are left as they are.
            if (sourceDeviceInfo.Ports.ContainsKey("OnvifPort"))
            {
                if (destDeviceInfo.Ports.ContainsKey("OnvifPort"))
                {
                    destDeviceInfo.Ports["OnvifPort"] = sourceDeviceInfo.Ports["OnvifPort"];
                }
                else
                {
                    destDeviceInfo.Ports.Add("OnvifPort", sourceDeviceInfo.Ports["OnvifPort"]);
                }
            }
            return true;
        }

        /// <summary>
        /// Определяет есть ли смысл заменить верифицированное устройство на вновь найденое устройство
        /// </summary>
        /// <param name="currentVerifiedDeviceInformation">Текущее верифицированное устройство</param>
        /// <param name="foundedVerifiedDeviceInformation">Найденное и верифицированное устройство</param>
        /// <returns>True - если необходимо заменить</returns>
        private bool CheckIfNeedToRepresentDevice(VerifiedDeviceInformation currentVerifiedDeviceInformation,
            VerifiedDeviceInformation foundedVerifiedDeviceInformation)
        {
            bool currentDeviceIsOnvif = this.CheckIfDeviceIsOnvif(currentVerifiedDeviceInformation);

            bool foundedDeviceIsOnvif = this.CheckIfDeviceIsOnvif(foundedVerifiedDeviceInformation);

            // An ONVIF-branded record gives way to a non-ONVIF brand that fully verified the
            // device.
            bool foundedDeviceIsInvalid = currentDeviceIsOnvif 
                && !foundedDeviceIsOnvif 
                && foundedVerifiedDeviceInformation.VerificationType == VerificationType.Verified;
            //Верифицированое устройство класса сильнее НЕ верифицированного
            //Верифицированное или неверифицированое устройство сильнее потенциального
            bool isWorse = foundedVerifiedDeviceInformation.VerificationType == VerificationType.Verified &&
                           (currentVerifiedDeviceInformation.VerificationType != VerificationType.Verified) ||
                           foundedVerifiedDeviceInformation.VerificationType == VerificationType.NotVerified &&
                           currentVerifiedDeviceInformation.VerificationType == VerificationType.NotDetected;
            // At equal verification level, the record with the lower Index replaces the other.
            // Example: current NotVerified with Index 2 and new NotVerified with Index 0 give
            // true; swapping the indexes gives false.
            bool haveEnoughParams = foundedVerifiedDeviceInformation.VerificationType ==
                                 currentVerifiedDeviceInformation.VerificationType;

            bool isEqualAndHavingMorePriority = currentVerifiedDeviceInformation.Index >
                                            foundedVerifiedDeviceInformation.Index && haveEnoughParams;

            // True if any rule holds. Because && binds tighter than ||, isWorse means the new
            // record is Verified and the current one is not, or the new record is NotVerified and
            // the current one only NotDetected.
            return foundedDeviceIsInvalid || isWorse || isEqualAndHavingMorePriority;
        }

        /// <summary>
        /// Проверяет является ли устройство Onvif
        /// </summary>
        /// <param name="verifiedDeviceInformation">Верифицированное устройство, котрое необходимо проверить</param>
        /// <returns>True если устройство является Onvif</returns>
        private bool CheckIfDeviceIsOnvif(VerifiedDeviceInformation verifiedDeviceInformation)
        {
            // A null or empty brand, as left when no verificator detected the device, does not
            // count as ONVIF.
            return !string.IsNullOrEmpty(verifiedDeviceInformation.BrandName) && verifiedDeviceInformation.BrandName.Equals(OnvifVerifiedBrandName, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion
    }
}
