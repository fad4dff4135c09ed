/*
 * Works out where archive playback should start and end for a requested time. It fetches fragment
 * lists through the supplied delegate and snaps the requested time to a fragment or to a gap
 * between two. GetActualStartTime must run first: it picks backward, forward-greater or
 * forward-nearest handling from the sub-stream parameters. That handler then fills the fragment
 * list, start time and end time that GetActualEndTime and GetArchiveFragments return. The handlers
 * treat the first listed fragment as the earliest and the last as the latest, and each throws
 * EndOfArchiveException when no fragments come back.
 */
using System;
using System.Collections.Generic;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.RealTimeFrameProviding;
using Basic.Exceptions;

namespace Basic.Device.Storage.Archive
{
    public class ArchivePlayTimeHelper<T> where T : ArchiveFragment
    {
        /// <summary>
        /// Null until GetActualStartTime has run; after that it holds the list the chosen handler
        /// fetched, and GetArchiveFragments returns it as is.
        /// </summary>
        private List<T> _archiveFragments;

        private DateTime _actualStartTime;
        private DateTime _actualEndTime;
        private readonly ArchiveSubStreamParameters _archiveSubParams;
        private readonly Func<DateTime, DateTime, List<T>> _getArchiveFragments;
        /// <summary>
        /// Margin in minutes that moves a start time off a fragment edge; it is applied only when
        /// the fragment lasts longer than this, so a 40-second fragment is never shifted.
        /// </summary>
        private const double PlayingTimeFromEndOfFragmentMin = 1;

        /// <summary>
        /// Search windows that GetNearestArchiveFragments widens in turn; Enum.GetValues yields
        /// them in value order, which here is declaration order, narrowest first.
        /// </summary>
        private enum ArchiveFragmentsSearchInterval
        {
            Day,
            Week,
            Month,
            Full
        }

        /// <summary>
        /// The delegate takes a from time and a to time and must return a non-null list, because
        /// every caller reads its Count.
        /// </summary>
        public ArchivePlayTimeHelper(ArchiveSubStreamParameters archiveSubParams, Func<DateTime, DateTime, List<T>> getArchiveFragments)
        {
            _archiveSubParams = archiveSubParams;
            _getArchiveFragments = getArchiveFragments;
        }

        /// <summary>
        /// Each call queries the archive again and overwrites the fragment list, start and end, so
        /// call it before the two getters.
        /// </summary>
        public DateTime GetActualStartTime()
        {
            if (_archiveSubParams.Forward == false)
            {
                SetBackwardPlayTime();
            }
            else
            {
                if (_archiveSubParams.DvrSearchMode == DvrSearchMode.Greater)
                {
                    SetGreaterPlayTime();
                }
                else
                {
                    SetNearestPlayTime();
                }
            }

            return _actualStartTime;
        }

        public DateTime GetActualEndTime()
        {
            return _actualEndTime;
        }

        public List<T> GetArchiveFragments()
        {
            return _archiveFragments;
        }

        /// <summary>
        /// Backward playback runs from a start point down to the earliest fragment found, so the
        /// end time becomes that fragment's start.
        /// </summary>
        private void SetBackwardPlayTime()
        {
            _archiveFragments = GetNearestArchiveFragments();
            if (_archiveFragments.Count != 0)
            {
                T lastFragment = _archiveFragments[_archiveFragments.Count - 1];

                //если заданное время - слишком далеко от нахождения фрагментов, устанавливаем последнее из найденых
                if (_archiveSubParams.StartTime > lastFragment.EndTime)
                {
                    // A request past every fragment starts at the end of the latest one; for
                    // example, a request at 12:30 with the last fragment ending at 12:00 starts at
                    // 12:00.
                    _actualStartTime = lastFragment.EndTime;
                }
                else
                //если заданное время меньше последнего из списка найденых фрагментов, то ищем подходящий фрагмент
                //(в нем будем воспроизводить видео) или интервал между двумя подходящими фрагментами
                if (_archiveSubParams.StartTime < _archiveFragments[0].StartTime)
                {
                    _actualStartTime = _archiveFragments[0].Duration.TotalMinutes > PlayingTimeFromEndOfFragmentMin 
                        ? _archiveFragments[0].StartTime.AddMinutes(-PlayingTimeFromEndOfFragmentMin)
                        : _archiveFragments[0].EndTime;
                }
                else
                {
                    SetNearestBackwardActualStartTime();
                }

                _actualEndTime = _archiveFragments[0].StartTime;
            }
            else
            {
                throw new EndOfArchiveException("Нет фрагментов для воспроизведения");
            }
        }

        /// <summary>
        /// If the time falls in a gap nearer the earlier fragment, playback starts at that
        /// fragment's end. Nearer the later one, it starts one minute into it, but only when that
        /// fragment is longer than a minute; otherwise it starts at that fragment's end.
        /// </summary>
        private void SetNearestBackwardActualStartTime()
        {
            // The loop stops at the last index because it has no following fragment. Inside a
            // fragment the requested time is kept unchanged. If the request matches neither a
            // fragment nor a gap, _actualStartTime keeps whatever value it already had.
            for (int i = 0; i < _archiveFragments.Count; i++)
            {
                T currentFragment = _archiveFragments[i];
                if (TrySetActualStartTimeInsideTheFragment(currentFragment) || i == _archiveFragments.Count - 1)
                {
                    break;
                }
                // Example: the current fragment ends at 10:00 and the next starts at 10:10. A
                // request at 10:03 is 3 minutes from the end against 7 to the next start, so
                // playback starts at 10:00. At 10:05 the distances tie, the comparison is false
                // and the later fragment wins.
                T nextFragment = _archiveFragments[i + 1];
                //если в интервале
                if (_archiveSubParams.StartTime > currentFragment.EndTime && _archiveSubParams.StartTime < nextFragment.StartTime)
                {
                    //и в большем интервале (ближе к начальному фрагменту) - устанавливаем его
                    if (_archiveSubParams.StartTime - currentFragment.EndTime < nextFragment.StartTime - _archiveSubParams.StartTime)
                    {
                        _actualStartTime = currentFragment.EndTime;
                    }
                    else
                    {
                        if (nextFragment.Duration.TotalMinutes > PlayingTimeFromEndOfFragmentMin)
                        {
                            //если в начале фрагмента нет возможности запустить воспроизведение, сдвигаем старт немного вперед
                            _actualStartTime = nextFragment.StartTime.AddMinutes(PlayingTimeFromEndOfFragmentMin);                            
                        }
                        else
                        {
                            _actualStartTime = nextFragment.EndTime;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Forward playback that snaps to the nearest fragment; whenever fragments are found,
        /// playback ends at the latest fragment's end.
        /// </summary>
        private void SetNearestPlayTime()
        {
            _archiveFragments = GetNearestArchiveFragments();

            if (_archiveFragments.Count != 0)
            {
                T lastFragment = _archiveFragments[_archiveFragments.Count - 1];

                //если заданное время меньше первого фрагмента, ставим начало воспроизведения в его начальную точку
                if (_archiveSubParams.StartTime < _archiveFragments[0].StartTime)
                {
                    _actualStartTime = _archiveFragments[0].StartTime;
                }
                else
                //если заданное время больше последнего фрагмента, то начинаем воспроизведение не доходя минуты до его конца
                //если его продолжительность больше минуты, иначе где-то с его начала
                if (_archiveSubParams.StartTime > lastFragment.EndTime)
                {
                    // Example: with a last fragment from 11:00 to 12:00, a request at 12:30 starts
                    // at 11:59; a 30-second last fragment starts at its own start instead.
                    _actualStartTime = lastFragment.Duration.TotalMinutes > PlayingTimeFromEndOfFragmentMin 
                        ? lastFragment.EndTime.AddMinutes(-PlayingTimeFromEndOfFragmentMin) 
                        : lastFragment.StartTime;
                }
                else
                {
                    // Walks adjacent pairs; a request inside a fragment keeps its exact time,
                    // otherwise the gap check picks the nearer side.
                    for (int i = 0; i < _archiveFragments.Count; i++)
                    {
                        T currentFragment = _archiveFragments[i];
                        if (TrySetActualStartTimeInsideTheFragment(currentFragment) || i == _archiveFragments.Count - 1)
                        {
                            break;
                        }

                        T nextFragment = _archiveFragments[i + 1];
                        // A false result may already have set the start to the next fragment's
                        // start; in an ascending, non-overlapping list later iterations leave it
                        // alone, because the request lies before that fragment and outside every
                        // later gap.
                        if (TrySetActualStartTimeBetweenFragments(currentFragment, nextFragment))
                        {
                            break;
                        }
                    }
                }

                _actualEndTime = lastFragment.EndTime;
            }
            else
            {
                throw new EndOfArchiveException("Нет фрагментов для воспроизведения");
            }
        }

        /// <summary>
        /// Widens the lower bound step by step (one day, seven days and one month before the
        /// requested time, then 1970-01-01) while the upper bound stays at the current UTC time,
        /// and returns the first non-empty result. For a request at noon whose nearest recording
        /// ended three days earlier, the day query finds nothing and the week query finds it. If
        /// all four queries are empty, the empty list from the last one is returned.
        /// </summary>
        private List<T> GetNearestArchiveFragments()
        {
            var fragments = new List<T>();

            foreach (ArchiveFragmentsSearchInterval interval in Enum.GetValues(typeof (ArchiveFragmentsSearchInterval)))
            {
                if (interval == ArchiveFragmentsSearchInterval.Day)
                {
                    fragments = _getArchiveFragments(_archiveSubParams.StartTime.AddDays(-1), DateTime.UtcNow);
                }
                if (interval == ArchiveFragmentsSearchInterval.Week)
                {
                    fragments = _getArchiveFragments(_archiveSubParams.StartTime.AddDays(-7), DateTime.UtcNow);
                }
                if (interval == ArchiveFragmentsSearchInterval.Month)
                {
                    fragments = _getArchiveFragments(_archiveSubParams.StartTime.AddMonths(-1), DateTime.UtcNow);
                }
                if (interval == ArchiveFragmentsSearchInterval.Full)
                {
                    fragments = _getArchiveFragments(new DateTime(1970, 1, 1), DateTime.UtcNow);
                }

                if (fragments.Count != 0)
                {
                    break;
                }
            }

            return fragments;
        }

        /// <summary>
        /// Returns true only when the request lies strictly inside the gap and nearer the earlier
        /// fragment. Then the start is one minute before that fragment's end, or its start if it
        /// lasts a minute or less. Example: current 10:00–10:20, next from 10:30; a request at
        /// 10:24 is 4 minutes after the end against 6 before the next start, so playback starts at
        /// 10:19.
        /// </summary>
        private bool TrySetActualStartTimeBetweenFragments(ArchiveFragment currentFragment, ArchiveFragment nextFragment)
        {
            if (_archiveSubParams.StartTime > currentFragment.EndTime && _archiveSubParams.StartTime < nextFragment.StartTime)
            {
                if (_archiveSubParams.StartTime - currentFragment.EndTime < nextFragment.StartTime - _archiveSubParams.StartTime)
                {
                    _actualStartTime = currentFragment.Duration.TotalMinutes > PlayingTimeFromEndOfFragmentMin 
                        ? currentFragment.EndTime.AddMinutes(-PlayingTimeFromEndOfFragmentMin) 
                        : currentFragment.StartTime;
                    return true;
                }

                // When the request is nearer the later fragment, or equally near, the start is set
                // to that fragment's beginning but false is returned, so the caller keeps looping
                // and the value stands; in the example above, a request at 10:27 starts at 10:30.
                _actualStartTime = nextFragment.StartTime;
            }

            return false;
        }

        /// <summary>
        /// Both bounds are inclusive, so a request exactly at a fragment's start or end counts as
        /// inside and is used unchanged.
        /// </summary>
        private bool TrySetActualStartTimeInsideTheFragment(ArchiveFragment currentFragment)
        {
            if (_archiveSubParams.StartTime >= currentFragment.StartTime && _archiveSubParams.StartTime <= currentFragment.EndTime)
            {
                _actualStartTime = _archiveSubParams.StartTime;
                return true;
            }

            return false;
        }

        /// <summary>
        /// This mode makes a single query from the requested time to now, with no widening, so an
        /// empty result ends the archive even if older fragments exist.
        /// </summary>
        private void SetGreaterPlayTime()
        {
            _archiveFragments = _getArchiveFragments(_archiveSubParams.StartTime, DateTime.UtcNow);

            if (_archiveFragments.Count != 0)
            {
                DateTime currentFragmentStart = _archiveFragments[0].StartTime;
                DateTime currentFragmentEnd = _archiveFragments[0].EndTime;

                // The first fragment can still contain the requested time when the query returns
                // one that began earlier; otherwise playback jumps ahead to the first fragment's
                // start.
                if (_archiveSubParams.StartTime >= currentFragmentStart && _archiveSubParams.StartTime <= currentFragmentEnd)
                {
                    _actualStartTime = _archiveSubParams.StartTime;
                }
                else
                {
                    _actualStartTime = currentFragmentStart;
                }

                // Playback covers everything found, up to the end of the latest fragment.
                _actualEndTime = _archiveFragments[_archiveFragments.Count - 1].EndTime;
            }
            else
            {
                throw new EndOfArchiveException("Нет фрагментов для воспроизведения");
            }
        }
    }
}
