/*
 * Serializable settings for a scheduled plate report: the car groups and travel directions to
 * include, the report period and the report type. There are three constructors: one takes the
 * lists by reference, one starts from GetDefaultSettings, and one copies another instance.
 * Equality is value-based. The protected Equals compares all four members, with the lists compared
 * in order. The interface Equals compares groups, directions and period. The == and != operators
 * and GetHashCode build on these checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using AutoVPRSPlugin.Core.Events;
using PlateRecognition.Common;

namespace AutoVPRSPlugin
{
  [Serializable]
  public class PlateScheduledReportSettings : IEquatable<IScheduledReportSettings>, IScheduledReportSettings
  {
    /// <summary>
    /// The reference is readonly, but the list itself is handed out by the getter, so callers can
    /// still change its contents.
    /// </summary>
    private readonly List<Directions> _directionForPlateNumbers;
    private readonly List<CarGroup> _groups;
    private ReportPeriod _period;
    private ScheduledReportType _scheduledReportType;

    public List<Directions> DirectionForPlateNumbers
    {
      get
      {
        return _directionForPlateNumbers;
      }
    }

    public List<CarGroup> Groups
    {
      get
      {
        return _groups;
      }
    }

    public ReportPeriod Period
    {
      get
      {
        return _period;
      }
      set
      {
        _period = value;
      }
    }

    public ScheduledReportType ScheduledReportType
    {
      get
      {
        return _scheduledReportType;
      }
      set
      {
        _scheduledReportType = value;
      }
    }

    /// <summary>
    /// Stores the given lists by reference without copying them. Period stays null and the report
    /// type keeps its default value.
    /// </summary>
    public PlateScheduledReportSettings(List<CarGroup> groups, List<Directions> directionForPlateNumbers)
    {
      _groups = groups;
      _directionForPlateNumbers = directionForPlateNumbers;
    }

    /// <summary>
    /// Takes empty lists from a fresh default instance. Period is null there, so it is null here
    /// too.
    /// </summary>
    public PlateScheduledReportSettings()
    {
      var defaultSettings = GetDefaultSettings();
      _period = defaultSettings.Period;
      _groups = defaultSettings.Groups;
      _scheduledReportType = defaultSettings.ScheduledReportType;
      _directionForPlateNumbers = defaultSettings.DirectionForPlateNumbers;
    }

    /// <summary>
    /// The lists are new, but they hold the same CarGroup items. The period is rebuilt from its end
    /// time and length, or stays null. A null settings argument throws NullReferenceException.
    /// </summary>
    public PlateScheduledReportSettings(PlateScheduledReportSettings settings)
    {
      _directionForPlateNumbers = new List<Directions>(settings.DirectionForPlateNumbers);
      _groups = new List<CarGroup>(settings.Groups);
      Period = settings.Period == null ? null : new ReportPeriod(settings.Period.EndTimeUtc, settings.Period.PeriodLength);
      _scheduledReportType = settings.ScheduledReportType;
    }

    /// <summary>
    /// A null argument or a different implementing type gives false. Otherwise the groups and
    /// directions are compared in order, and the periods with the static object.Equals, which
    /// accepts nulls.
    /// </summary>
    public bool Equals(IScheduledReportSettings other)
    {
      if (ReferenceEquals(other, null))
        return false;
      if (!(other is PlateScheduledReportSettings))
        return false;
      if (ReferenceEquals(this, other))
        return true;
      else
        return
          Groups.SequenceEqual(((PlateScheduledReportSettings)other).Groups) &&
          DirectionForPlateNumbers.SequenceEqual(((PlateScheduledReportSettings)other).DirectionForPlateNumbers) &&
          Equals(Period, other.Period);
    }

    /// <summary>
    /// Every instance counts as valid.
    /// </summary>
    public bool IsValid()
    {
      return true;
    }

    public static PlateScheduledReportSettings GetDefaultSettings()
    {
      return new PlateScheduledReportSettings(new List<CarGroup>(), new List<Directions>());
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      // The cast selects the protected overload below, because it is the most specific match.
      return Equals((PlateScheduledReportSettings)obj);
    }

    /// <summary>
    /// Compares the two lists, then the period, then the report type. Lists [A,B] and [B,A] are
    /// unequal.
    /// </summary>
    protected bool Equals(PlateScheduledReportSettings other)
    {
      return ListsEqual(_directionForPlateNumbers, other._directionForPlateNumbers) && ListsEqual(_groups, other._groups) && Equals(_period, other._period) && _scheduledReportType == other._scheduledReportType;
    }

    /// <summary>
    /// Two null lists are equal; a null list and a non-null list are not.
    /// </summary>
    private static bool ListsEqual<T>(List<T> a, List<T> b)
    {
      if (ReferenceEquals(a, b)) return true;
      if (a == null || b == null) return false;
      return a.SequenceEqual(b);
    }

    /// <summary>
    /// Order-sensitive. Items hashing to 1 then 2 give (0*397^1)*397^2 = 399, while 2 then 1 gives
    /// 795. Null and empty lists both hash to 0.
    /// </summary>
    private static int ListHash<T>(IEnumerable<T> list)
    {
      if (list == null) return 0;
      unchecked
      {
        var hash = 0;
        foreach (var item in list)
          hash = (hash * 397) ^ EqualityComparer<T>.Default.GetHashCode(item);
        return hash;
      }
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Folds the directions, groups, period and report type in that order, using the same 397
        // multiplier.
        var hashCode = ListHash(_directionForPlateNumbers);
        // Groups are equal by Id alone (CarGroup keeps object's hash), so they are hashed by Id.
        hashCode = (hashCode * 397) ^ ListHash(_groups?.Select(g => g?.Id));
        hashCode = (hashCode * 397) ^ (_period != null ? _period.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (int)_scheduledReportType;
        return hashCode;
      }
    }

    /// <summary>
    /// The static object.Equals returns true for two nulls and false when only one side is null;
    /// otherwise it calls the virtual Equals(object) above.
    /// </summary>
    public static bool operator ==(PlateScheduledReportSettings left, PlateScheduledReportSettings right)
    {
      return Equals(left, right);
    }

    public static bool operator !=(PlateScheduledReportSettings left, PlateScheduledReportSettings right)
    {
      return !Equals(left, right);
    }
  }
}
