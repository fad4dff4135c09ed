/*
 * Returns a coarse list of video fragments around a query time for one channel, sent as a single
 * array. LoadRudeFragments reads rough fragments from an archive media reader. When dev tools are
 * enabled for the main archive, it also puts one synthetic day-long fragment that ends at the last
 * frame time in front of them. CorrectFragments then replaces the whole list, for the main archive
 * only, with the fragments that ArchiveFragments finds between the first start and the last end.
 * An exception anywhere is logged and nothing is queued, so the request finishes with an empty
 * answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.NewArchive;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
    public class GetFragmentsRudeRequestProcessor : StreamedRequestProcessor<GetFragmentsRudeRequest, VideoFragment[]>
    {
        #region Variables

        private readonly global::RequestValidator _requestValidator;

        private DataQueue<VideoFragment[]> _queue;

        #endregion //Variables

        #region Methods

        public override string ToString()
        {
            return "GetFragmentsRudeRequestProcessor";
        }

        public GetFragmentsRudeRequestProcessor(global::RequestValidator requestValidator)
        {
            _requestValidator = requestValidator;
            _queue = new DataQueue<VideoFragment[]>(8, false, false);
            queueReader = _queue;
            MaxSentObjects = 2;
        }

        protected override void _Initialize(GetFragmentsRudeRequest request)
        {
            try
            {
                // Loading must come before correction, because the correction range is taken from
                // the loaded list.
                List<VideoFragment> videoFragments = LoadRudeFragments(request);
                CorrectFragments(videoFragments, request);
                _queue.Enqueue(videoFragments.ToArray());
            }
            catch(System.Exception e)
            {
                global::Logger.LogException(e, "");
            }
        }

        protected override void _PrepareDataForSending(GetFragmentsRudeRequest request)
        {

        }

        protected override bool _WorkDone
        {
            get { return _queue.Count <= 0; }
        }

        protected override void _Release()
        {
            _queue = null;
        }

        protected override System.Exception _ValidateRequestSafe(GetFragmentsRudeRequest request)
        {
            return _requestValidator.ValidateCommonArchiveRequest(request, ClientData);
        }

        /// <summary>
        /// Returns an empty list when the archive gives no reader for the archive type, media type
        /// and channel.
        /// </summary>
        private List<VideoFragment> LoadRudeFragments(GetFragmentsRudeRequest request)
        {
            var nowChannelGuid = request.ChannelId;

            var ctrlr = global::ServerContext.GetArchiveStatistics();

            var result = new List<VideoFragment>();
            var fragments = new List<RecordFragment>();
            var lastFragmentContext = new global::MediaQuery(request.ArchiveType, request.MediaType, request.ChannelId);
            using(var archReader = ctrlr.CreateMediaReader(lastFragmentContext))
            {
                if(archReader == null)
                    return result;
                fragments.AddRange(archReader.FindFragmentsRude(request.QueryTimeUtc));
            }

            // The synthetic fragment is skipped when the first rough fragment starts more than
            // 0.95 days before the query time. Example: a query at 12:00 with a first fragment
            // from 11:00 the previous day gives 1.04 days, which disables it.
            bool correction = true;
            if(fragments.Count > 0)
            {
                if((request.QueryTimeUtc - fragments[0].FromTimeUtc).TotalDays > 0.95)
                    correction = false;
            }

            // The synthetic fragment has a fresh Guid, whereas the real fragments below use the
            // channel id, and it always ends at the last frame time.
            if(correction && ((global::IArchiveBounds)ctrlr).IsDevToolsEnabled() && request.ArchiveType == ArchiveTypes.Main)
            {
                // A query at or after the last frame spans from one day before the last frame to
                // the last frame. An earlier query starts one day before the query time instead.
                if(request.QueryTimeUtc >= ((global::IArchiveBounds)ctrlr).GetLastFrameTimeUtc())
                {
                    var fakeFragment = new VideoFragment(Guid.NewGuid(),
                        new FrameLink(nowChannelGuid, ((global::IArchiveBounds)ctrlr).GetLastFrameTimeUtc().AddDays(-1), null),
                        new FrameLink(nowChannelGuid, ((global::IArchiveBounds)ctrlr).GetLastFrameTimeUtc(), null));

                    result.Add(fakeFragment);
                }
                else
                {
                    var fakeFragment = new VideoFragment(Guid.NewGuid(),
                        new FrameLink(nowChannelGuid, request.QueryTimeUtc.AddDays(-1), null),
                        new FrameLink(nowChannelGuid, ((global::IArchiveBounds)ctrlr).GetLastFrameTimeUtc(), null));

                    result.Add(fakeFragment);
                }
            }

            result.AddRange(fragments.Select(f => new VideoFragment(request.ChannelId,
                                                                    new FrameLink(nowChannelGuid, f.FromTimeUtc, null),
                                                                    new FrameLink(nowChannelGuid, f.ToTimeUtc, null))));
            return result;
        }

        /// <summary>
        /// Correction applies only to the main archive and a non-empty list; other cases keep the
        /// rough fragments unchanged.
        /// </summary>
        private void CorrectFragments(List<VideoFragment> videoFragments, GetFragmentsRudeRequest request)
        {
            if(request.ArchiveType != ArchiveTypes.Main ||
               !videoFragments.Any())
            {
                return;
            }

            DateTime from = videoFragments.First().begLink.timestmp;
            DateTime to = videoFragments.Last().endLink.timestmp;

            // The range is swapped when the first fragment begins after the last one ends, so that
            // the lookup always gets from <= to.
            if(from > to)
            {
                DateTime temp = from;
                from = to;
                to = temp;
            }


            // Up to 100000 fragments are requested. A null or empty answer keeps the rough list
            // instead of clearing it.
            VideoFragment[] correctFragments = global::ArchiveFragments.GetFragments(request.ChannelId, from, to, 100000, request.ArchiveType);
            if(correctFragments == null || !correctFragments.Any())
                return;
            videoFragments.Clear();
            videoFragments.AddRange(correctFragments);
        }
        #endregion //Methods
    }
}
