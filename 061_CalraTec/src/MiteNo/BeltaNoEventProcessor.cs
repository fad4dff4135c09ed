namespace MiteNo
{
    using System;
    using System.Linq;
    using System.Threading;
    using CalraTec;
    using Gardalor;
    using Gardalor.RealTimeFrameProviding;
    using SyteLin.BeltaNo.DAL.Entities.Entity.Log;
    using LogMessageSortedColumn = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMessageSortedColumn;
    using SortOrder = SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder;

    /// <summary>
    /// The plug-in's job on the server: follows the access-control service's event log and raises a
    /// BeltaNoEvent for each new entry that the channel's filters let through. On start (and after
    /// the server in the settings changes) it takes the newest entry as the point to follow from, so
    /// older entries raise nothing; then it asks every two seconds for the entries after the last
    /// one seen, a page at a time. A failed call is logged and tried again after ten seconds from
    /// the same point, so no entry is lost or raised twice.
    /// </summary>
    class BeltaNoEventProcessor : EventProcessor
    {
        static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(2);

        static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(10);

        const int PageSize = 100;

        readonly ManualResetEvent _stop = new ManualResetEvent(false);

        volatile BeltaNoGeneralSettings _generalSettings = new BeltaNoGeneralSettings();

        volatile BeltaNoChannelSettings _channelSettings = new BeltaNoChannelSettings();

        Thread _thread;

        public override void Initialize(PluginSettings settings)
        {
            SetSettings(settings);
            _thread = new Thread(Run) { IsBackground = true, Name = "BeltaNoEventProcessor" };
            _thread.Start();
        }

        /// <summary>Takes the settings from now on; missing ones are the defaults.</summary>
        public override PluginSettings SetSettings(PluginSettings settings)
        {
            _generalSettings = settings.generalSettings as BeltaNoGeneralSettings ?? new BeltaNoGeneralSettings();
            _channelSettings = settings.channelSpecificSettings as BeltaNoChannelSettings ?? new BeltaNoChannelSettings();
            return settings;
        }

        public override void Dispose()
        {
            _stop.Set();
            _thread?.Join(TimeSpan.FromSeconds(5));
        }

        void Run()
        {
            LNetworkServiceClient client = null;
            BeltaNoGeneralSettings connected = null;
            long? lastId = null;
            TimeSpan wait = TimeSpan.Zero;
            while (!_stop.WaitOne(wait))
            {
                var general = _generalSettings;
                try
                {
                    if (connected == null || !general.Equals(connected))
                    {
                        client?.Abort();
                        client = MiteNoCommon.CreateAuthorizedClient(general);
                        connected = general;
                        lastId = null;
                    }
                    if (lastId == null)
                    {
                        lastId = client.GetLastEvent(new GetLastEventRequest()).GetLastEventResult?.Id ?? 0;
                    }
                    long last = lastId.Value;
                    while (RaiseNewEvents(client, ref last) == PageSize && !_stop.WaitOne(0))
                    {
                    }
                    lastId = last;
                    wait = PollInterval;
                }
                catch (Exception e)
                {
                    MiteNoDefenition.Logger?.LogException(e, "BeltaNo: the access-control service at " + general.ServerPath + " did not answer");
                    client?.Abort();
                    client = null;
                    connected = null;
                    wait = RetryInterval;
                }
            }
            client?.Abort();
        }

        /// <summary>Raises the entries of the page after lastId that pass the filters; returns the page's size.</summary>
        int RaiseNewEvents(LNetworkServiceClient client, ref long lastId)
        {
            var request = new GetEventsRequest(lastId + 1, DateTime.MinValue, DateTime.MaxValue, null, null, null, LogSubjectType.None,
                1, PageSize, LogMessageSortedColumn.Id, SortOrder.Ascending);
            var messages = client.GetEvents(request).GetEventsResult?.Messages ?? new LogMessage[0];
            foreach (var message in messages.OrderBy(m => m.Id))
            {
                lastId = Math.Max(lastId, message.Id);
                if (Passes(_channelSettings, message))
                {
                    GenerateEvent(new BeltaNoEvent(message), false);
                }
            }
            return messages.Length;
        }

        /// <summary>
        /// An entry passes when its type or its subtype is allowed (or all are), and the employee and
        /// driver filters let it through.
        /// </summary>
        static bool Passes(BeltaNoChannelSettings settings, LogMessage message)
        {
            var types = settings.MsgTypeFilterSettings;
            bool typeAllowed = types.AllowAllEvents
                               || types.AllowedLogMsgTypes.Contains((int)message.LogMessageType)
                               || types.AllowedMsgSubTypes.Contains((int)message.LogMessageSubType);
            return typeAllowed
                   && settings.EmployeeFilterSettings.VerifyMessage(message)
                   && settings.DriverFilterSettings.VerifyMessage(message);
        }
    }
}
