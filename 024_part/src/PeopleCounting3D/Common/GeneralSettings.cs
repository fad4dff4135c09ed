using System;
using System.ComponentModel;

namespace PeopleCounting3D.Common
{
    /// <summary>How often the camera's counters go back to zero.</summary>
    [Serializable]
    public enum CounterResetPeriodType
    {
        [Description("Plugins.PeopleCounting3D.ResetDaily")]
        Daily,
        [Description("Plugins.PeopleCounting3D.ResetWeekly")]
        Weekly,
        [Description("Plugins.PeopleCounting3D.ResetMonthly")]
        Monthly
    }

    [Serializable]
    public class CounterResetPeriod
    {
        public CounterResetPeriod(CounterResetPeriodType type)
        {
            RpType = type;
        }

        public CounterResetPeriodType RpType { get; }
    }

    /// <summary>
    /// Settings shared by the 3D counter's channels: whether and how often the counters are reset, from which
    /// time on (UTC).
    /// </summary>
    [Serializable]
    public class GeneralSettings
    {
        public GeneralSettings(DateTime zeroCountingTime, CounterResetPeriod resetPeriod, bool useReset)
        {
            ZeroCountingTime = zeroCountingTime;
            ResetPeriod = resetPeriod;
            UseReset = useReset;
        }

        public DateTime ZeroCountingTime { get; }

        public CounterResetPeriod ResetPeriod { get; }

        public bool UseReset { get; }
    }
}
