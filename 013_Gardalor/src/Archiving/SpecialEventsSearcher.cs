using System.Threading.Tasks;

namespace Gardalor.Archiving
{
    /// <summary>
    /// The archive's special-event search off the caller's thread.
    /// </summary>
    public static class SpecialEventsSearcher
    {
        public static Task<FindSpecialEventsResult> FindSpecialEventsAsync(this IArchiveEventsReader reader, SpecialEventsSearchParams searchParams)
        {
            return Task.Run(() => reader.FindSpecialEvents(searchParams));
        }
    }
}
