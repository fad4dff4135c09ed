/*
 * Extracts a people-counting event from a special-events search result, or returns null when there
 * is none.
 */
using System;
using System.Linq;
using Gardalor.Analysis.TrackerNS;
using Gardalor.Archiving;

internal static class PeopleCountingResultSelector {
    public static PeopleCountingEvent GetCorrectResult(FindSpecialEventsResult raceR) {
        PeopleCountingEvent pcE = null;

        if (raceR != null && raceR.Events != null && raceR.Events.Count() != 0) {
            var evt = raceR.Events[0];
            // Only the first event is used, and the hard cast throws if its payload is of another
            // type.
            pcE = (PeopleCountingEvent)evt.RawEvent;
        }

        return pcE;
    }

    public static readonly Guid EventTypeId = typeof(PeopleCountingEvent).GUID;
}
