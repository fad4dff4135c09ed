/*
 * Checks whether an analytics module is set up for one channel or for the channels of an object.
 * It returns a bool plus two localized warnings, one for the event (condition) side and one for
 * the action side. In both public methods, a fixed GUID switches the check to the motion-detector
 * flag. Any other id is checked by whether the analyst is attached and whether the config has
 * analysis zones for it. Every failure goes through SetWarningMessage, which writes the two
 * warning fields, and the public methods then copy those fields to their out parameters.
 */
using System;
using System.Linq;
using Gardalor.Analysis;
using Gardalor.Config;
using Localization.Strings.Configurator;

namespace Configurator.TabAutomation.TabScenario
{
    using ScenarioControl = Localization.Strings.Configurator.ScenarioControl;

    /// <summary>
    /// Класс для проверки соответствия настроек для канала и назначенных ему сущностей.
    /// </summary>
    internal class ScenarioActionValidator
    {
        private readonly CommonConfig _config;
        private readonly SecChannel _secChannel;
        /// <summary>
        /// Written only by SetWarningMessage and kept on the instance between calls; a check that
        /// passes leaves whatever an earlier failing check stored here.
        /// </summary>
        private string _warningForCondition;
        private string _warningForAction;

        public ScenarioActionValidator(CommonConfig config, SecChannel secChannel)
        {
            _config = config;
            _secChannel = secChannel;
        }

        /// <summary>
        /// Проверить, корректно ли настроены модуль-аналитик и сущности для канала.
        /// Если нет, вернуть предупреждающие сообщения.
        /// </summary>
        /// <param name="analystId">Id аналитика.</param>
        /// <param name="warningForCondition">Предупреждающее сообщение для события.</param>
        /// <param name="warningForAction">Предупреждающее сообщение для действия.</param>
        public bool IsSettingsForSecChannelCorrect(Guid analystId, out string warningForCondition, out string warningForAction)
        {
            // Attachment is checked before zones. An unattached analyst gives AnalystNotEnabled
            // even if zones exist, and an attached analyst with zero zones gives
            // AnalystNotConfigured.
            var result = true;

            // Движение.
            if (analystId == Guid.Parse("62389AA2-1481-4278-BB15-AC4996BF4418"))
            {
                if (!_secChannel.IsMotionDetectorEnabled)
                {
                    SetWarningMessage(ModuleWarningState.MotionDetectorNotEnabled);
                    result = false;
                }
            }
            // Модули-аналитики.
            else
            {
                // Zones are fetched by channel id and analyst id even when the analyst is not
                // attached; any element at all counts as configured.
                var configurateModules = _config.GetVideoAnalystZones(_secChannel.Id, analystId);
                var isAnalystEnabled = _secChannel.IsAttachedAnalyst(analystId);
                var isAnalyseZoneExist = configurateModules.Any();
                if (!isAnalystEnabled)
                {
                    SetWarningMessage(ModuleWarningState.AnalystNotEnabled);
                    result = false;
                }
                else if (!isAnalyseZoneExist)
                {
                    SetWarningMessage(ModuleWarningState.AnalystNotConfigured);
                    result = false;
                }
            }
            warningForCondition = _warningForCondition;
            warningForAction = _warningForAction;
            return result;
        }
        
        /// <summary>
        /// Проверить, корректно ли настроены модуль-аналитик и сущности для объекта.
        /// Если нет, вернуть предупреждающие сообщения.
        /// </summary>
        /// <param name="secObjectId">Id объекта.</param>
        /// <param name="analystId">Id аналитика.</param>
        /// <param name="warningForCondition">Предупреждающее сообщение для события.</param>
        /// <param name="warningForAction">Предупреждающее сообщение для действия.</param>
        public bool IsSettingsForSecObjectCorrect(Guid secObjectId, Guid analystId, out string warningForCondition, out string warningForAction)
        {
            // Both helpers look up the object in ChannelsConfig and set the warning fields
            // themselves when they fail.
            bool result;
            if (analystId == Guid.Parse("62389AA2-1481-4278-BB15-AC4996BF4418"))
            {
                result = IsMotionDetectorConfiguredForSecObject(secObjectId);
            }
            else
            {
                result = IsAnalystConfiguredForSecObject(secObjectId, analystId);
            }
            warningForCondition = _warningForCondition;
            warningForAction = _warningForAction;
            return result;
        }

        /// <summary>
        /// Both fields are cleared first, so a state outside the six cases leaves two empty
        /// strings. Channel states and object states differ only in the condition text; the action
        /// text is shared. For example, AnalystNotEnabled and AnalystNotEnabledForSecObject both
        /// give NeedToEnableAnalyst.
        /// </summary>
        private void SetWarningMessage(ModuleWarningState state)
        {
            _warningForCondition = string.Empty;
            _warningForAction = string.Empty;
            switch (state)
            {
                case ModuleWarningState.AnalystNotEnabled:
                    _warningForCondition = ScenarioControl.AnalystIsNotEnabledForSecCannel;
                    _warningForAction = ScenarioControl.NeedToEnableAnalyst;
                    break;
                case ModuleWarningState.AnalystNotConfigured:
                    _warningForCondition = ScenarioControl.AnalystIsNotConfiguratedForSecCannel;
                    _warningForAction = ScenarioControl.NeedToConfigurateAnalyst;
                    break;
                case ModuleWarningState.MotionDetectorNotEnabled:
                    _warningForCondition = ScenarioControl.MotionDetectorIsNotEnabledForSecCannel;
                    _warningForAction = ScenarioControl.NeedToEnableMotionDetector;
                    break;
                case ModuleWarningState.AnalystNotEnabledForSecObject:
                    _warningForCondition = ScenarioControl.AnalystIsNotEnabledForSecObject;
                    _warningForAction = ScenarioControl.NeedToEnableAnalyst;
                    break;
                case ModuleWarningState.AnalystNotConfiguredForSecObject:
                    _warningForCondition = ScenarioControl.AnalystIsNotConfiguratedForSecObject;
                    _warningForAction = ScenarioControl.NeedToConfigurateAnalyst;
                    break;
                case ModuleWarningState.MotionDetectorNotEnabledForSecObject:
                    _warningForCondition = ScenarioControl.MotionDetectorIsNotEnabledForSecObject;
                    _warningForAction = ScenarioControl.NeedToEnableMotionDetector;
                    break;
            }
        }

        /// <summary>
        /// Passes if at least one channel of the object has the motion detector on; for example,
        /// three channels with one enabled return true. An object with no channels fails.
        /// </summary>
        private bool IsMotionDetectorConfiguredForSecObject(Guid secObjectId)
        {
            var channel = _config.ChannelsConfig.GetSecObject(secObjectId);
            var channelsWithMotionDetector = channel.GetAllChannels().Where(siteChannel => siteChannel.IsMotionDetectorEnabled).ToList();
            if (channelsWithMotionDetector.Count == 0)
            {
                SetWarningMessage(ModuleWarningState.MotionDetectorNotEnabledForSecObject);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works in two stages: at least one channel must have the analyst attached, then every
        /// such channel needs at least one analysis zone. Channels without the analyst are never
        /// checked for zones. Example: channels A and B are attached, A has zones and B has none,
        /// which gives AnalystNotConfiguredForSecObject.
        /// </summary>
        private bool IsAnalystConfiguredForSecObject(Guid secObjectId, Guid analystId)
        {
            var channel = _config.ChannelsConfig.GetSecObject(secObjectId);
            var channelsWithAnalyst = channel.GetAllChannels().Where(siteChannel => siteChannel.IsAttachedAnalyst(analystId)).ToList();
            if (channelsWithAnalyst.Count == 0)
            {
                SetWarningMessage(ModuleWarningState.AnalystNotEnabledForSecObject);
                return false;
            }

            var isAnalystConfigured = true;
            foreach (var channelWithAnalyst in channelsWithAnalyst)
            {
                var configurateModules = _config.GetVideoAnalystZones(channelWithAnalyst.Id, analystId);
                var isAnalyseZoneExist = configurateModules.Any();
                // The first attached channel with no zones ends the loop; later channels are not
                // examined.
                if (isAnalyseZoneExist) continue;
                isAnalystConfigured = false;
                break;
            }

            if (isAnalystConfigured)
            {
                return true;
            }

            SetWarningMessage(ModuleWarningState.AnalystNotConfiguredForSecObject);
            return false;
        }
    }
}
