/*
 * Reads the archive: event types, channels, special and unified log events, and single video
 * frames. FindVideoFrameNearest returns frame geometry and pixels through out parameters and
 * searches in the Near direction unless told otherwise; callers check bytes for null before using
 * width, height or stride.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gardalor.Archiving
{
    public interface IArchiveEventsReader : IService, IDisposable
    {
        List<EventTypeInfo> GetEventTypes(bool? onlyUnifiedLogEvents, bool isOnlyWithGuiName);
        List<RawChannelInfo> GetChannels(Guid? filteredPlugin);

        FindSpecialEventsResult FindSpecialEvents(SpecialEventsSearchParams searchParams);


        /// <remarks>
        /// Метод FindVideoFrameNearest устанавливает bytes в null, если была введена несуществующая дата.
        /// </remarks>
        bool FindVideoFrameNearest( Guid srcId, DateTime time, out int width, out int height, out int stride, out int format, out byte[] bytes,
                                    out DateTime? frameTime, ArchiveFrameSearchDirection dir = ArchiveFrameSearchDirection.Near);

        Task<FindUnifiedLogEventsResult> FindUnifiedLogEventsAsync(UnifiedLogEventsSearchParams searchParams);
    }
}
