/*
 * Searches the archive for special events and sends them, together with the server time, as one
 * FindSpecialEventsResult. _Initialize narrows the requested channel list by user. A superuser
 * keeps the requested channels, other users keep only channels with an archive grant, and a
 * request without a channel list continues only for a superuser. The options are then rebuilt with
 * that list and the search runs once. A result is queued only when the search reports a positive
 * count and a non-null list. Errors are logged, and _WorkDone turns true once the queue is
 * drained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
    internal class SpecialEventsRequestProcessor : StreamedRequestProcessor<SpecialEventsRequest, FindSpecialEventsResult>
    {
        #region Fields

        private readonly IAuthorizator _authorizator;

        private DataQueue<FindSpecialEventsResult> _queue;

        #endregion //Fields

        #region Constructor

        public SpecialEventsRequestProcessor(IAuthorizator authorizator)
        {
            _authorizator = authorizator;
            // Only one result is ever queued per request, although the queue is built with size
            // 32.
            _queue = new DataQueue<FindSpecialEventsResult>(32, false, false);
            queueReader = _queue;
        }

 #endregion //Constructor 

 #region Methods
 
 public override string ToString()
        {
            return "SpecialEventsRequestProcessor";
        }

        protected override void _Initialize(SpecialEventsRequest request)
        {
            try
            {
                var ctrlr = global::ServerContext.GetArchiveStatistics();

                List<IArchiveEvent> events;
                // Stays null only when a superuser names no channels. Other users must name the
                // channels, and only those are filtered.
                List<Guid> allowedChannelIds = null;

                var options = request.Options;
                if (options.SelectedChannels != null)
                {
                    allowedChannelIds = new List<Guid>();

                    IEnumerable<Guid> correctedChannelIds;

                    // For a superuser, the selected channels are taken without any per-channel
                    // grant check.
                    if (_authorizator.AuthenticateSuperUser(request.AuthInfo))
                    {
                        //Возвращаем все требуемые
                        correctedChannelIds = options.SelectedChannels.Items;
                    }
                    else
                    {
                        //Доступ к архиву только на разрешенных каналах
                        correctedChannelIds = options.SelectedChannels.Items.Where(f =>
                            _authorizator.IsGrantedArchiveForUser(request.AuthInfo, f));
                    }

                    // AddRange runs the lazy filter, calling IsGrantedArchiveForUser once per
                    // selected channel. A user with no grants gets an empty list, not null.
                    allowedChannelIds.AddRange(correctedChannelIds);
                }
                else if (!_authorizator.AuthenticateSuperUser(request.AuthInfo))
                {
                    // Without a channel list only a superuser may search every channel.
                    return;
                }

                // Only the channel list is replaced; every other search option is copied unchanged
                // from the request.
                var newOptions = new FindSpecialEventsOptions(allowedChannelIds.ToSelectedItemsStrict(),
                                                              options.SelectedEventTypeId,
                                                              options.SelectedCategories,
                                                              options.StartTime,
                                                              options.FinishTime,
                                                              options.IsSearchFromBegin,
                                                              options.Offset,
                                                              options.Limit,
                                                              options.Comment,
                                                              options.ArchiveType,
                                                              options.QueryOptions);

                // A zero or negative count, or a null list, leaves the queue empty, so the client
                // gets an empty answer.
                if (ctrlr.FindSpecialEvents(newOptions, out events) <= 0 || events == null) return;
                

                // The server time is read after the search and sent with the events.
                var nowTime = ctrlr.GetServerTime(); 

                _queue.Enqueue(new FindSpecialEventsResult(nowTime, events.ToArray()));
            }
            catch (Exception e)
            {
                global::Logger.LogException(e, "");
            }
        }

        protected override void _PrepareDataForSending(SpecialEventsRequest request)
        {

        }

        /// <summary>
        /// Everything is queued in _Initialize, so the work ends once that single result has been
        /// sent.
        /// </summary>
        protected override bool _WorkDone
        {
            get { return _queue.Count <= 0; }
        }

        protected override void _Release()
        {
            _queue = null;
        } 

 #endregion //Methods 
}
}
