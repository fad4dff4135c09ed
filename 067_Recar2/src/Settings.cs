/*
 * Gathers the recognition kernel's tunable settings into a repository of named parameters.
 * Parameters come from the kernel's decision helper and from each video channel's processing
 * algorithms, and are grouped under dotted namespaces that start with "Kernel.". The constructor
 * calls RegisterSettings, which rebuilds the repository and the per-channel cache. Apply and
 * SetDefaults then act only on the channel settings objects held in that cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalledor.Algorithms;
using Dalledor.Diagnostics.Logs;
using Dalledor.IPL;
using Dalledor.Setup.Settings;
using Dalledor.Verify;
using Recar2.Core;

namespace Recar2
{
    /// <summary>
    /// Настройки ядра распознавания.
    /// </summary>
    public sealed class Settings
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLog();

        private readonly Kernel _kernel;

        /// <summary>
        /// Per-channel settings objects keyed by channel id; Channel fills this cache and
        /// RegisterSettings clears it.
        /// </summary>
        private readonly Dictionary<int, VideoChannelSettings> _channelSettings = new Dictionary<int, VideoChannelSettings>();


        /// <summary>
        /// Получает коллекцию моделей распознавания.
        /// </summary>
        public ModelCollection Models
        {
            get { return _kernel.ModelsSettings.Models; }
        }


        internal SettingRepository Repository { get; private set; }


        [Obsolete]
        public object this[string nspace, string name]
        {
            get { return ((IGeneralSetting)Repository[nspace, name]).GetValue(); }
            set { ((IGeneralSetting)Repository[nspace, name]).SetValue(value); }
        }


        internal Settings(Kernel kernel)
        {
            Argument.IsNotNull(kernel, "kernel");

            _kernel = kernel;
            RegisterSettings();
        }


        /// <summary>
        /// Получает настройки видеоканала.
        /// </summary>
        /// <param name="channelNum"> Номер видеоканала. </param>
        public VideoChannelSettings Channel(int channelNum)
        {
            // Unknown ids are rejected first; Single below still throws if no channel, or more
            // than one, has this id.
            Argument.IsTrue(_kernel.ChannelExists(channelNum), "VideoChannel not found.");

            VideoChannelSettings settings;
            // Returning the cached object means repeated calls share one instance, so edits made
            // through it stay in place until Apply.
            if (!_channelSettings.TryGetValue(channelNum, out settings))
            {
                settings = new VideoChannelSettings(_kernel.VideoChannels.Single(c => c.Id == channelNum), Repository);
                _channelSettings.Add(channelNum, settings);
            }

            return settings;
        }


        /// <summary>
        /// Применяет настройки всех видеоканалов.
        /// </summary>
        public void Apply()
        {
            foreach (var settings in _channelSettings.Values)
            {
                settings.Apply();
            }
        }


        /// <summary>
        /// Устанавливает значения по умолчанию для настроек всех видеоканалов.
        /// </summary>
        public void SetDefaults()
        {
            foreach (var settings in _channelSettings.Values)
            {
                settings.SetDefaults();
            }
        }


        internal void RegisterSettings()
        {
            // A new repository replaces the old one, dropping every earlier registration; this is
            // why the cache is cleared below and rebuilt against it.
            Repository = new SettingRepository();

            if (_kernel.DecisionHelper != null)
                RegisterAlgSettings(_kernel.DecisionHelper);

            RegisterVideoChannels();

            // Channel objects are recreated only after all parameters are registered, so each one
            // is built with the new repository.
            _channelSettings.Clear();
            foreach (var channel in _kernel.VideoChannels)
            {
                Channel(channel.Id);
            }
        }


        void RegisterVideoChannels()
        {
            foreach (var channel in _kernel.VideoChannels)
            {
                RegisterChannelProcessUnitSettings(channel);
            }
        }


        void RegisterChannelProcessUnitSettings(VideoChannel channel)
        {
            // For channel 3 this gives "Kernel.VideoChannel3"; anything already under it is
            // unregistered first, and a failure there is only logged.
            var nspace = string.Format(CultureInfo.InvariantCulture, "Kernel.VideoChannel{0}", channel.Id);

            try
            {
                Repository.UnregisterParameters(nspace);
            }
            catch (Exception ex)
            {
                Log.Warn(string.Format("SettingRepository.UnregisterParameters('{0}')", nspace), ex);
            }

            foreach (IVideoProcessAlgProvider provider in channel.VideoProcessAlgorithms)
            {
                // Null providers and processors that are not IAlgorithm are skipped.
                var alg = provider?.Processor as IAlgorithm;
                if (alg != null)
                    RegisterAlgSettings(alg, channel.Id);
            }
        }


        void RegisterAlgSettings(object alg, int channelNum)
        {
            // An algorithm with no settings registers nothing and leaves its existing namespace
            // untouched.
            if (!SettingUtility.GetSettings(alg).Any())
                return;

            // For channel 2 and an algorithm class named Blur this gives
            // "Kernel.VideoChannel2.ProcessUnit.Algorithms.Blur".
            var nspace = string.Format("Kernel.VideoChannel{0}.ProcessUnit.Algorithms.{1}", channelNum, alg.GetType().Name);

            try
            {
                Repository.UnregisterParameters(nspace);
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Warn("UnregisterParameters fail.", ex);
            }

            foreach (IGeneralSetting setting in SettingUtility.GetSettings(alg))
            {
                Repository.RegisterParameter(nspace, setting);
            }
        }


        void RegisterAlgSettings(object alg)
        {
            // This kernel-wide namespace has no unregister step because it is only called right
            // after RegisterSettings creates a fresh repository.
            var nspace = string.Format(CultureInfo.InvariantCulture, "Kernel.Algorithms.{0}", alg.GetType().Name);

            foreach (IGeneralSetting setting in SettingUtility.GetSettings(alg))
            {
                Repository.RegisterParameter(nspace, setting);
            }
        }
    }
}
