/*
 * Redistributes camera channels among servers so each server keeps within its camera limit and its
 * per-module channel licenses, and returns a message for each module that could not be fitted.
 * Balance first moves surplus channels off servers that exceed MaxCameras, then FillCounters
 * builds per-server and system-wide usage counts, then DoBalanceFoRule handles each LicenseRule by
 * first swapping channels with other servers (TryExchangeChannel) and then moving them
 * (TryMoveChannel). The distribution dictionary given to the constructor is changed in place. The
 * per-server dictionaries and LicenseCounter objects are passed to the LicenseRule constructors.
 * The counters are filled with Dictionary.Add, so a second Balance call on the same instance
 * throws once any server is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Strings = Localization.Strings.Configurator;

namespace Configurator.TabApplying
{
    internal class ChannelBalancer
    {
        /// <summary>
        /// System-wide totals, one per module. FillCounters adds each server's license cap to
        /// MaxLicenseCount and each matching channel to UsedLicenseCount. The rule built over a
        /// counter reports both totals in its error message.
        /// </summary>
        private readonly LicenseCounter _soundModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _ptzModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _faceDetectionModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _interactiveSearchModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _faceRecognitionModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _plateRecognitionCalvaraModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _peopleCountingModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _peopleCounting3DModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _hardHatDetectionModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _trackerModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _crowdCountingModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _heatMapModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _queueCounterModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _abandonedObjectModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _fishEyeModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _plateRecognitionAutomarshalModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _activityMonitoringModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _smokeFireDetectionModuleLicenseCounter = new LicenseCounter();
        private readonly LicenseCounter _loudSoundModuleLicenseCounter = new LicenseCounter();

        /// <summary>
        /// Per-server usage for each module. InitializeCounters seeds each entry and
        /// IncrementNeedLicenseCount adds one per matching channel, so an entry must exist before
        /// it is incremented. The same dictionary goes to the rule for that module.
        /// </summary>
        private readonly Dictionary<SecServer, int> _srvSndModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvPtzModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvFdModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvIsModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvFaceModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvPlateModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvPeopleCntModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvPeopleCnt3DModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvHardHatDetectionModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvTrackerModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvCrowdCountingModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvHeatMapModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvQueueCounterModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvAbandondentObjectModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvFishEyeModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvAutomarshalModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvActivityMonitoringModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvSmokeFireDetectorModules = new Dictionary<SecServer, int>();
        private readonly Dictionary<SecServer, int> _srvLoudSoundModules = new Dictionary<SecServer, int>();

        /// <summary>
        /// Server-to-channel assignment taken from the caller by reference, so every move and swap
        /// made here is visible to the caller after Balance returns.
        /// </summary>
        private readonly Dictionary<SecServer, List<SecChannel>> _distrib;
        private readonly CommonConfig _commonConfig;

        /// <summary>
        /// Processed in list order by Balance. Swaps and moves made for an earlier rule change the
        /// distribution that later rules see.
        /// </summary>
        private readonly List<LicenseRule> _rules;

        public ChannelBalancer(Dictionary<SecServer, List<SecChannel>> distrib, CommonConfig commonConfig)
        {
            _distrib = distrib;
            _commonConfig = commonConfig;

            // Each rule takes, in order: a channel predicate, a selector for the per-server cap in
            // LicParams, the per-server usage dictionary, the error format string and the
            // system-wide counter. The two sound rules (IsSoundOn and IsTransmitSoundOn) share one
            // dictionary, message and counter, so both work against the same sound count.
            _rules =
                new List<LicenseRule>
                {
                    new LicenseRule(ch => ch.IsSoundOn, lic => lic.MaxSoundChannels, _srvSndModules,
                        Strings.ChannelBalancer.SoundModuleLicenceExceeded, _soundModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsTransmitSoundOn, lic => lic.MaxSoundChannels, _srvSndModules,
                        Strings.ChannelBalancer.SoundModuleLicenceExceeded, _soundModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsPTZ, lic => lic.MaxPTZChannels, _srvPtzModules, Strings.ChannelBalancer.PtzModuleLicenceExceeded, _ptzModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsFaceDetectorEnabled, lic => lic.MaxFaceDetectorChannels,
                        _srvFdModules, Strings.ChannelBalancer.FaceDetectionModuleLicenceExceeded, _faceDetectionModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsInteractiveSearchEnabled, lic => lic.MaxInteractiveSearchChannels,
                        _srvIsModules, Strings.ChannelBalancer.InteractiveSearchModuleLicenceExceeded, _interactiveSearchModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("a202c213-5e53-4ba0-93a3-a761274bcba8"),
                        lic => lic.MaxFaceRecognChannels, _srvFaceModules, Strings.ChannelBalancer.FaceRecognitionModuleLicenceExceeded, _faceRecognitionModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("b102c212-4e53-3ba0-83a3-e761274bcba9"),
                        lic => lic.MaxPlateRecognChannels, _srvPlateModules, Strings.ChannelBalancer.PlateRecognitionCalvaraModuleLicenceExceeded, _plateRecognitionCalvaraModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0"),
                        lic => lic.MaxTrackingChannels, _srvTrackerModules, Strings.ChannelBalancer.TrackingModuleLicenceExceeded, _trackerModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("3FD6A594-8795-44F9-B1E1-8D53112E518C"), lic => lic.MaxPeopleCntChannels,
                        _srvPeopleCntModules, Strings.ChannelBalancer.PeopleCounterModuleLicenceExceeded, _peopleCountingModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("65051ABD-6493-4078-A187-628A1E04FCEF"), lic => lic.MaxCrowdCountingChannels,
                        _srvCrowdCountingModules, Strings.ChannelBalancer.CrowdCounterModuleLicenceExceeded, _crowdCountingModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("EDF48EE0-78B0-45C0-93A0-98E739996124"), lic => lic.MaxHeatMapChannels,
                        _srvHeatMapModules, Strings.ChannelBalancer.HeatMapModuleLicenceExceeded, _heatMapModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("35FC4843-AE5F-4954-8C38-B899224ED576"), lic => lic.MaxQueueCounterChannels,
                        _srvQueueCounterModules, Strings.ChannelBalancer.QueueCounterModuleLicenceExceeded, _queueCounterModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("EDF48EE0-55B0-75C0-93A0-98E739AA6124"), lic => lic.MaxAbandonedObjectChannels,
                        _srvAbandondentObjectModules, Strings.ChannelBalancer.AbandonedObjectModuleLicenceExceeded, _abandonedObjectModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"), lic => lic.MaxFishEyeChannels,
                        _srvFishEyeModules, Strings.ChannelBalancer.FishEyeModuleLicenceExceeded, _fishEyeModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("5E779E1C-6AC9-4561-A004-1F4B11760B31"), lic => lic.MaxAutoMarshalChannels,
                        _srvAutomarshalModules, Strings.ChannelBalancer.PlateRecognitionAutoMarshalModuleLicenceExceeded, _plateRecognitionAutomarshalModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("C1E048A3-362B-4902-B588-51EA50A4B497"), lic => lic.MaxPersonalControlChannels,
                        _srvActivityMonitoringModules, Strings.ChannelBalancer.ActivityMonitoringModuleLicenceExceeded, _activityMonitoringModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("F41B3543-2738-4D8B-9FCE-E2399A7E9220"), lic => lic.MaxFireAndSmokeChannels,
                        _srvSmokeFireDetectorModules, Strings.ChannelBalancer.SmokeFireDetectionModuleLicenceExceeded, _smokeFireDetectionModuleLicenseCounter),
                    new LicenseRule(ch => ch.SoundDetectorEnable, lic => lic.MaxLoudSoundChannels, _srvLoudSoundModules, Strings.ChannelBalancer.SoundDetectionModuleLicenceExceeded, _loudSoundModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("19E81851-F745-4F71-AE70-1D4B7BC3900B"), lic => lic.MaxPeopleCnt3DChannels,
                        _srvPeopleCnt3DModules, Strings.ChannelBalancer.PeopleCounter3DModuleLicenceExceeded, _peopleCounting3DModuleLicenseCounter),
                    new LicenseRule(ch => ch.IsAttachedAnalyst("AC4507D5-3F91-43B2-BD43-7832E7A984AD"), lic => lic.MaxHardHatDetectionChannels,
                        _srvHardHatDetectionModules, Strings.ChannelBalancer.HardHatDetectionModuleLicenceExceeded, _hardHatDetectionModuleLicenseCounter)
                };
        }

        /// <summary>
        /// Returns an empty list when every rule could be satisfied; otherwise it holds at most one
        /// formatted message per rule. The camera-overflow pass runs before FillCounters, so
        /// license counts are taken from the distribution after surplus channels have moved.
        /// </summary>
        public List<string> Balance()
        {
            // Каналы куда не влезли перебрасываем по кругу
            foreach (SecServer srv in _distrib.Keys)
            {
                // Kept outside the while loop so the round-robin walk goes on from the last server
                // tried. Example: A (limit 2, 4 channels), B (limit 3, 2 channels), C (limit 3, 1
                // channel), with servers visited in the order A, B, C. A's last channel moves to
                // B, which now has 3. On the next pass the walk advances to C, which still has
                // room, so the next channel goes there and A is down to 2.
                SecServer serverCircle = srv;
                while (_distrib[srv].Count > srv.LicParams.MaxCameras)
                {
                    // Always takes the channel currently at the end of the overloaded server's
                    // list.
                    SecChannel ch = _distrib[srv][_distrib[srv].Count - 1];

                    serverCircle = _commonConfig.ServerNextFrom(serverCircle);

                    // Skips the overloaded server itself and any server already at its camera
                    // limit. The walk then simply advances to the next server.
                    if (serverCircle != srv && (_distrib[serverCircle].Count < serverCircle.LicParams.MaxCameras))
                    {
                        _distrib[srv].Remove(ch);
                        _distrib[serverCircle].Add(ch);
                    }
                }
            }

            // Подсчет использованных лицензий и всех лицензируемых каналов
            FillCounters();

            // Перебрасываем
            List<string> res = new List<string>();
            // A rule whose own server-level balancing fails yields one message. Later rules are
            // still processed.
            foreach (LicenseRule rule in _rules)
            {
                string mess = DoBalanceFoRule(rule);

                if (mess != null)
                {
                    res.Add(mess);
                }
            }

            return res;
        }

        /// <summary>
        /// InitializeCounters must run for a server before its channels are counted, because the ++
        /// on a dictionary entry throws KeyNotFoundException when the server key is absent.
        /// </summary>
        private void FillCounters()
        {
            foreach (SecServer server in _distrib.Keys)
            {
                InitializeCounters(server);

                SumUpMaxLicenseCount(server);

                foreach (SecChannel chDef in _distrib[server])
                {
                    IncrementNeedLicenseCount(chDef, server);
                }
            }
        }

        /// <summary>
        /// Adds this server's license caps to the system-wide MaxLicenseCount totals. Summed over
        /// all servers, these totals only appear in the error messages.
        /// </summary>
        private void SumUpMaxLicenseCount(SecServer server)
        {
            _soundModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxSoundChannels;
            _ptzModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxPTZChannels;
            _faceDetectionModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxFaceDetectorChannels;
            _interactiveSearchModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxInteractiveSearchChannels;
            _faceRecognitionModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxFaceRecognChannels;
            _plateRecognitionCalvaraModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxPlateRecognChannels;
            _peopleCountingModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxPeopleCntChannels;
            _trackerModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxTrackingChannels;
            _crowdCountingModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxCrowdCountingChannels;
            _heatMapModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxHeatMapChannels;
            _queueCounterModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxQueueCounterChannels;
            _abandonedObjectModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxAbandonedObjectChannels;
            _fishEyeModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxFishEyeChannels;
            _plateRecognitionAutomarshalModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxAutoMarshalChannels;
            _activityMonitoringModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxPersonalControlChannels;
            _smokeFireDetectionModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxFireAndSmokeChannels;
            _loudSoundModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxLoudSoundChannels;
            _peopleCounting3DModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxPeopleCnt3DChannels;
            _hardHatDetectionModuleLicenseCounter.MaxLicenseCount += server.LicParams.MaxHardHatDetectionChannels;
        }

        /// <summary>
        /// Applies the same checks the rules use, plus one extra analyst identifier for face
        /// recognition. Each match adds one to the server's entry and one to the system-wide
        /// UsedLicenseCount.
        /// </summary>
        private void IncrementNeedLicenseCount(SecChannel chDef, SecServer server)
        {
            // A channel with both sound flags set counts once here, not twice.
            if ((chDef.IsSoundOn) || (chDef.IsTransmitSoundOn))
            {
                _srvSndModules[server]++;
                _soundModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsPTZ)
            {
                _srvPtzModules[server]++;
                _ptzModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsFaceDetectorEnabled)
            {
                _srvFdModules[server]++;
                _faceDetectionModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsInteractiveSearchEnabled)
            {
                _srvIsModules[server]++;
                _interactiveSearchModuleLicenseCounter.UsedLicenseCount++;
            }

            // Both this identifier and the next add to the face recognition counts, so a channel
            // with both attached counts twice.
            if (chDef.IsAttachedAnalyst("a202c213-5e53-4ba0-93a3-a761274bcba8"))
            {
                _srvFaceModules[server]++;
                _faceRecognitionModuleLicenseCounter.UsedLicenseCount += 1;
            }
            // The face recognition rule in _rules tests only the first identifier, so a channel
            // with just this one adds to the count but is not picked as a candidate by that rule.
            if (chDef.IsAttachedAnalyst("90CCBB3C-1394-4C55-AF89-C160679F05D0"))
            {
                _srvFaceModules[server]++;
                _faceRecognitionModuleLicenseCounter.UsedLicenseCount += 1;
            }

            if (chDef.IsAttachedAnalyst("b102c212-4e53-3ba0-83a3-e761274bcba9"))
            {
                _srvPlateModules[server]++;
                _plateRecognitionCalvaraModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0"))
            {
                _srvTrackerModules[server]++;
                _trackerModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("3FD6A594-8795-44F9-B1E1-8D53112E518C"))
            {
                _srvPeopleCntModules[server]++;
                _peopleCountingModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("65051ABD-6493-4078-A187-628A1E04FCEF"))
            {
                _srvCrowdCountingModules[server]++;
                _crowdCountingModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("EDF48EE0-78B0-45C0-93A0-98E739996124"))
            {
                _srvHeatMapModules[server]++;
                _heatMapModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("35FC4843-AE5F-4954-8C38-B899224ED576"))
            {
                _srvQueueCounterModules[server]++;
                _queueCounterModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("EDF48EE0-55B0-75C0-93A0-98E739AA6124"))
            {
                _srvAbandondentObjectModules[server]++;
                _abandonedObjectModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"))
            {
                _srvFishEyeModules[server]++;
                _fishEyeModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("5E779E1C-6AC9-4561-A004-1F4B11760B31"))
            {
                _srvAutomarshalModules[server]++;
                _plateRecognitionAutomarshalModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("C1E048A3-362B-4902-B588-51EA50A4B497"))
            {
                _srvActivityMonitoringModules[server]++;
                _activityMonitoringModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("F41B3543-2738-4D8B-9FCE-E2399A7E9220"))
            {
                _srvSmokeFireDetectorModules[server]++;
                _smokeFireDetectionModuleLicenseCounter.UsedLicenseCount++;
            }

            // Loud-sound counting uses SoundDetectorEnable, which is separate from the sound flags
            // counted above.
            if (chDef.SoundDetectorEnable)
            {
                _srvLoudSoundModules[server]++;
                _loudSoundModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("19E81851-F745-4F71-AE70-1D4B7BC3900B"))
            {
                _srvPeopleCnt3DModules[server]++;
                _peopleCounting3DModuleLicenseCounter.UsedLicenseCount++;
            }

            if (chDef.IsAttachedAnalyst("AC4507D5-3F91-43B2-BD43-7832E7A984AD"))
            {
                _srvHardHatDetectionModules[server]++;
                _hardHatDetectionModuleLicenseCounter.UsedLicenseCount++;
            }
        }

        /// <summary>
        /// Starts each server's usage at the values GetUsedLicParams returns for that server id,
        /// read through the Max... properties. Channel counts are then added on top. Add throws
        /// ArgumentException if the server is already a key, which is why these dictionaries can be
        /// filled only once.
        /// </summary>
        private void InitializeCounters(SecServer server)
        {
            LicParams licCounts = LicenseCheckHelper.GetUsedLicParams(_commonConfig, server.Id);

            _srvSndModules.Add(server, licCounts.MaxSoundChannels);
            _srvPtzModules.Add(server, licCounts.MaxPTZChannels);
            _srvFdModules.Add(server, licCounts.MaxFaceDetectorChannels);
            _srvIsModules.Add(server, licCounts.MaxInteractiveSearchChannels);
            _srvFaceModules.Add(server, licCounts.MaxFaceRecognChannels);
            _srvPlateModules.Add(server, licCounts.MaxPlateRecognChannels);
            _srvPeopleCntModules.Add(server, licCounts.MaxPeopleCntChannels);
            _srvTrackerModules.Add(server, licCounts.MaxTrackingChannels);
            _srvCrowdCountingModules.Add(server, licCounts.MaxCrowdCountingChannels);
            _srvHeatMapModules.Add(server, licCounts.MaxHeatMapChannels);
            _srvQueueCounterModules.Add(server, licCounts.MaxQueueCounterChannels);
            _srvAbandondentObjectModules.Add(server, licCounts.MaxAbandonedObjectChannels);
            _srvFishEyeModules.Add(server, licCounts.MaxFishEyeChannels);
            _srvAutomarshalModules.Add(server, licCounts.MaxAutoMarshalChannels);
            _srvActivityMonitoringModules.Add(server, licCounts.MaxPersonalControlChannels);
            _srvSmokeFireDetectorModules.Add(server, licCounts.MaxFireAndSmokeChannels);
            _srvLoudSoundModules.Add(server, licCounts.MaxLoudSoundChannels);
            _srvPeopleCnt3DModules.Add(server, licCounts.MaxPeopleCnt3DChannels);
            _srvHardHatDetectionModules.Add(server, licCounts.MaxHardHatDetectionChannels);
        }

        /// <summary>
        /// Returns null when every server is within this rule's cap after balancing. Otherwise it
        /// returns the formatted error for the first server that could not be fixed, and servers
        /// after it are not examined for this rule.
        /// </summary>
        private string DoBalanceFoRule(LicenseRule rule)
        {
            foreach (SecServer server in _distrib.Keys)
            {
                // Сколько перебросывать
                int modulesCnt = rule.UsedLicenseCount[server] - rule.GetAllowedFeatureCount(server.LicParams);
                // The excess to shed. Example: 5 channels use the module and the server allows 3,
                // so modulesCnt is 2 and two channels with the module must leave by swapping or
                // moving.
                if (modulesCnt > 0)
                {
                    // Кандидаты на переброску

                    // Все каналы с модулем
                    List<SecChannel> channelsOnTheServer = new List<SecChannel>();

                    foreach (SecChannel chDef in _distrib[server])
                    {

                        // Candidates go into a separate list because swaps and moves change
                        // _distrib[server] while these candidates are walked. Changing the list
                        // being enumerated would throw InvalidOperationException.
                        if (rule.IsFunctionOnChannelEnabled(chDef))
                        {
                            channelsOnTheServer.Add(chDef);
                        }
                    }

                    // каналы, которые удалось обменять
                    List<SecChannel> channelsForExchange = new List<SecChannel>();
                    // Each successful swap takes a module-using channel off this server and brings
                    // in one that TryExchangeChannel's rule checks accepted.
                    foreach (SecChannel secChannel in channelsOnTheServer)
                    {
                        // обмен каналами между серверами
                        if (TryExchangeChannel(secChannel, server))
                        {
                            // A channel that settles the last unit of excess breaks out before it
                            // is recorded. That does not matter, because the move phase below runs
                            // only while excess remains.
                            modulesCnt--;
                            if (modulesCnt == 0)
                            {
                                break;
                            }

                            channelsForExchange.Add(secChannel);
                        }
                    }

                    // если обмен не помог.
                    if (modulesCnt > 0)
                    {
                        // берем каналы которые издохли при обмене и удаляем
                        foreach (SecChannel secChannel in channelsForExchange)
                        {
                            // Channels already swapped away are no longer on this server, so they
                            // are taken out of the move candidates.
                            channelsOnTheServer.Remove(secChannel);
                        }

                        // переносим каналы
                        foreach (SecChannel chDef in channelsOnTheServer)
                        {
                            // Moving only takes a channel away without bringing one back. Each
                            // success lowers the excess by one.
                            if (TryMoveChannel(chDef, server))
                            {
                                modulesCnt--;
                                if (modulesCnt == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // ни одним способом не удалось перебросить, возвращаем сообщение об ошибке
                    if (modulesCnt > 0)
                    {
                        // The format string receives the system-wide licensed total and used total
                        // for this module, both taken from the counter as filled before balancing
                        // began.
                        return string.Format(rule.ErrorMessage, rule.TotalSystemLicenseCounter.MaxLicenseCount,
                            rule.TotalSystemLicenseCounter.UsedLicenseCount);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks every other server in ServerNextFrom order, and each channel on it, looking for a
        /// partner to swap with ch1. A swap is allowed only if no rule forbids ch1 on the other
        /// server or the partner on srv, and at least one rule reports that the swap helps. Returns
        /// false when no server offers such a partner.
        /// </summary>
        private bool TryExchangeChannel(SecChannel ch1, SecServer srv)
        {
            // Starts from the server after srv and stops on returning to srv, so srv's own
            // channels are never partners.
            SecServer serverCircle = _commonConfig.ServerNextFrom(srv);

            while (serverCircle != srv)
            {
                // The loop over this list ends with a return right after the swap, so the list is
                // never enumerated again after it changes.
                foreach (SecChannel chDef2 in _distrib[serverCircle])
                {
                    bool licensesOk = true;
                    bool isShouldChange = false;
                    foreach (LicenseRule rule in _rules)
                    {
                        // Either direction being forbidden by any rule rules this partner out. The
                        // remaining rules are not consulted.
                        if (rule.IsChangeForbidden(ch1, chDef2, serverCircle) || rule.IsChangeForbidden(chDef2, ch1, srv))
                        {
                            licensesOk = false;
                            break;
                        }

                        // A rule may set this before a later rule forbids the swap. licensesOk
                        // still decides the outcome.
                        if (rule.ShouldChange(ch1, chDef2, srv))
                        {
                            isShouldChange = true;
                        }
                    }

                    if (licensesOk && isShouldChange)
                    {
                        // Both channels are removed and appended at the end of the other server's
                        // list. This changes list order, which matters to Balance's overflow pass
                        // because that pass takes channels from the end.
                        _distrib[srv].Remove(ch1);
                        _distrib[srv].Add(chDef2);

                        _distrib[serverCircle].Remove(chDef2);
                        _distrib[serverCircle].Add(ch1);

                        // Every rule updates its counters for the swap, not only the rule being
                        // balanced, so later rules and checks see the new per-server usage.
                        foreach (LicenseRule rule in _rules)
                        {
                            rule.ChangeCounters(ch1, chDef2, srv, serverCircle);
                        }

                        return true;
                    }
                }

                serverCircle = _commonConfig.ServerNextFrom(serverCircle);
            }

            // Reached after every other server has been tried with no acceptable partner.
            return false;
        }

        /// <summary>
        /// Looks for another server that every rule accepts for ch1, going in ServerNextFrom order
        /// from the server after srv. The first server found gets the channel. Returns false when
        /// none qualifies.
        /// </summary>
        private bool TryMoveChannel(SecChannel ch1, SecServer srv)
        {
            SecServer serverCircle = _commonConfig.ServerNextFrom(srv);

            while (serverCircle != srv)
            {
                bool licensesOk = true;
                bool isShouldMove = false;
                foreach (LicenseRule rule in _rules)
                {
                    if (rule.IsMoveForbidden(ch1, serverCircle))
                    {
                        licensesOk = false;
                        break;
                    }

                    // ShouldMove depends only on ch1 and its current server, so this part of the
                    // check gives the same result for every target server. Only IsMoveForbidden
                    // varies with the target.
                    if (rule.ShouldMove(ch1, srv))
                    {
                        isShouldMove = true;
                    }
                }

                if (licensesOk && isShouldMove)
                {
                    // The channel is appended to the target server's list. The candidate list in
                    // DoBalanceFoRule is a separate copy, so its enumeration is unaffected.
                    _distrib[srv].Remove(ch1);
                    _distrib[serverCircle].Add(ch1);

                    // All rules update their counters so the usage of both servers reflects the
                    // move.
                    foreach (LicenseRule rule in _rules)
                    {
                        rule.MoveCounters(ch1, srv, serverCircle);
                    }

                    return true;
                }

                // Advances round-robin. The loop ends when the walk comes back to srv.
                serverCircle = _commonConfig.ServerNextFrom(serverCircle);
            }

            return false;
        }
    }
}
