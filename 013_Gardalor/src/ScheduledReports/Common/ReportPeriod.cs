/*
 * An immutable report window stored as its UTC end and its length. Equality and hashing use those
 * two values, and the == and != operators delegate to object.Equals.
 */
using System;

namespace Gardalor.ScheduledReports.Common
{
    [Serializable]
    public class ReportPeriod : IEquatable<ReportPeriod>
    {
        private readonly DateTime _endTimeUtc;
        private readonly TimeSpan _periodLength;

        public DateTime EndTimeUtc
        {
            get
            {
                return _endTimeUtc;
            }
        }

        public TimeSpan PeriodLength
        {
            get
            {
                return _periodLength;
            }
        }

        public DateTime StartTimeUtc
        {
            get
            {
                // Derived on every read. For example, an end of 12:00 UTC with a length of 6 hours
                // gives a start of 06:00 UTC. A negative length puts the start after the end.
                return EndTimeUtc - PeriodLength;
            }
        }

        public ReportPeriod(DateTime endTimeUtc, TimeSpan periodLength)
        {
            _periodLength = periodLength;
            _endTimeUtc = endTimeUtc;
        }

        public override int GetHashCode()
        {
            // Hashes the same two values that Equals compares. The 397 multiplier spreads the end
            // time's hash before the XOR.
            return EndTimeUtc.GetHashCode() * 397 ^ PeriodLength.GetHashCode();
        }

        public static bool operator ==(ReportPeriod left, ReportPeriod right)
        {
            // object.Equals returns true for two nulls or the same reference and false if only one
            // side is null. Otherwise it calls the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(ReportPeriod left, ReportPeriod right)
        {
            return !Equals(left, right);
        }

        public bool Equals(ReportPeriod other)
        {
            // This goes through the overloaded operator and object.Equals, which returns false for
            // a null other without recursing.
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // The end times are compared first; the lengths are checked only if the ends match.
            if (EndTimeUtc.Equals(other.EndTimeUtc))
                return PeriodLength.Equals(other.PeriodLength);
            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact type check makes a subclass instance unequal to a base instance, even when
            // both hold the same values.
            return obj.GetType() == GetType() && Equals((ReportPeriod)obj);
        }
    }
}
