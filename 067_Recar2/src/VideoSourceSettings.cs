/*
 * Holds the reconnection options of a video source as five editable setting objects. These are two
 * on/off flags and three time intervals, each with a name, a default and bounds. The names,
 * defaults and bounds live in static metadata shared by every instance, while the values belong to
 * each instance. Defaults come from ReconnectionFeatureParameters.Defaults. Fetch loads values
 * from a ReconnectionFeatureParameters, and GetParameters builds a new one from the current
 * values, so a caller can load, edit and then write back.
 */
using System;
using Dalledor.Setup;
using Dalledor.Setup.Settings;
using Recar2.Core;

namespace Recar2
{
    sealed class VideoSourceSettings
    {
        /// <summary>
        /// The static constructor runs once, so every instance reports the same names, defaults and
        /// limits.
        /// </summary>
        static class Metadata
        {
            public static RestrictedSettingMetadata<bool> CyclicReconnection
            {
                get;
                private set;
            }

            public static IntervalSettingMetadata<TimeSpan> CyclicReconnectionTimeout
            {
                get;
                private set;
            }

            public static RestrictedSettingMetadata<bool> Reconnection
            {
                get;
                private set;
            }

            public static IntervalSettingMetadata<TimeSpan> UpdateMatrixTimeout
            {
                get;
                private set;
            }

            public static IntervalSettingMetadata<TimeSpan> ReconnectionTimeout
            {
                get;
                private set;
            }


            static Metadata()
            {
                CyclicReconnection = new RestrictedSettingMetadata<bool>
                                     {
                                         Name = "CyclicReconnection",
                                         DefaultValue = ReconnectionFeatureParameters.Defaults.CyclicReconnection
                                     };

                // This interval is in minutes, from 1 to 999; the two intervals below use seconds,
                // from 1 to 999.
                CyclicReconnectionTimeout = new IntervalSettingMetadata<TimeSpan>
                                            {
                                                Name = "CyclicReconnectionTimeout",
                                                DefaultValue = ReconnectionFeatureParameters.Defaults.CyclicReconnectionTimeout,
                                                MinimumValue = TimeSpan.FromMinutes(1),
                                                MaximumValue = TimeSpan.FromMinutes(999)
                                            };


                Reconnection = new RestrictedSettingMetadata<bool>
                               {
                                   Name = "Reconnection",
                                   DefaultValue = ReconnectionFeatureParameters.Defaults.Reconnection
                               };

                // The range runs from 1 to 999 seconds, and the default is taken from the shared
                // defaults rather than set here.
                UpdateMatrixTimeout = new IntervalSettingMetadata<TimeSpan>
                                      {
                                          Name = "UpdateMatrixTimeout",
                                          DefaultValue = ReconnectionFeatureParameters.Defaults.UpdateMatrixTimeout,
                                          MinimumValue = TimeSpan.FromSeconds(1),
                                          MaximumValue = TimeSpan.FromSeconds(999)
                                      };

                ReconnectionTimeout = new IntervalSettingMetadata<TimeSpan>
                                      {
                                          Name = "ReconnectionTimeout",
                                          DefaultValue = ReconnectionFeatureParameters.Defaults.ReconnectionTimeout,
                                          MinimumValue = TimeSpan.FromSeconds(1),
                                          MaximumValue = TimeSpan.FromSeconds(999)
                                      };
            }
        }


        public IRestrictedSetting<bool> CyclicReconnection
        {
            get;
            private set;
        }


        public IIntervalSetting<TimeSpan> CyclicReconnectionTimeout
        {
            get;
            private set;
        }


        public IRestrictedSetting<bool> Reconnection
        {
            get;
            private set;
        }


        public IIntervalSetting<TimeSpan> UpdateMatrixTimeout
        {
            get;
            private set;
        }


        public IIntervalSetting<TimeSpan> ReconnectionTimeout
        {
            get;
            private set;
        }


        public VideoSourceSettings()
        {
            // Each instance gets its own setting objects, so values set on one instance do not
            // affect another.
            CyclicReconnection = new BooleanSetting(Metadata.CyclicReconnection);
            CyclicReconnectionTimeout = new TimeSpanSetting(Metadata.CyclicReconnectionTimeout);
            Reconnection = new BooleanSetting(Metadata.Reconnection);
            UpdateMatrixTimeout = new TimeSpanSetting(Metadata.UpdateMatrixTimeout);
            ReconnectionTimeout = new TimeSpanSetting(Metadata.ReconnectionTimeout);
        }


        /// <summary>
        /// Members of parameters are read directly, so passing null throws NullReferenceException;
        /// each value is copied into the matching setting.
        /// </summary>
        public void Fetch(ReconnectionFeatureParameters parameters)
        {
            CyclicReconnection.Value = parameters.CyclicReconnection;
            CyclicReconnectionTimeout.Value = parameters.CyclicReconnectionTimeout;
            Reconnection.Value = parameters.Reconnection;
            UpdateMatrixTimeout.Value = parameters.UpdateMatrixTimeout;
            ReconnectionTimeout.Value = parameters.ReconnectionTimeout;
        }


        public ReconnectionFeatureParameters GetParameters()
        {
            // The arguments follow the pattern bool, TimeSpan, bool, TimeSpan, TimeSpan, so
            // swapping two of the same type would still compile. The order must match the
            // constructor exactly: cyclic flag, cyclic timeout, reconnection flag, update-matrix
            // timeout, reconnection timeout.
            return new ReconnectionFeatureParameters(CyclicReconnection.Value, CyclicReconnectionTimeout.Value, Reconnection.Value, UpdateMatrixTimeout.Value, ReconnectionTimeout.Value);
        }
    }
}
