extern alias client023;

using System;
using System.Collections.Generic;
using Backend.Tests.ClientServer009;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Libraries16
{
    using SystemEventSubscriptionManager = client023::SystemEventSubscriptionManager;

    public class SystemEvents023Tests
    {
        private static CoreEvent ConfigChanged()
        {
            return CoreEvent.CreateSystemEvent(new CmnConfigChangedEvent(Guid.NewGuid(), Guid.NewGuid()), null);
        }

        private static CoreEvent PeopleCounted()
        {
            return CoreEvent.CreateSystemEvent(new Gardalor.Analysis.TrackerNS.PeopleCountingEventRealTimeEvent(), null);
        }

        [Fact]
        public void A_system_event_raised_by_the_program_reaches_its_subscriber()
        {
            var manager = new SystemEventSubscriptionManager(new TestChannels(Guid.NewGuid()), new ClientRealTimeSystemEventsChannel());
            var got = new List<CoreEvent>();
            manager.SubscribeSystemEvent(Guid.NewGuid(), typeof(CmnConfigChangedEvent), (s, e) => got.Add(e.ChEvent));

            var raised = ConfigChanged();
            manager.GenerateCoreEventOnServer(raised);

            Assert.Same(raised, Assert.Single(got));
        }

        [Fact]
        public void Subscriptions_take_their_type_once_per_id_until_unsubscribed()
        {
            var manager = new SystemEventSubscriptionManager(new TestChannels(Guid.NewGuid()), new ClientRealTimeSystemEventsChannel());
            var typed = new List<CoreEvent>();
            var all = new List<CoreEvent>();
            var typedId = Guid.NewGuid();
            manager.SubscribeSystemEvent(typedId, typeof(CmnConfigChangedEvent), (s, e) => typed.Add(e.ChEvent));
            manager.SubscribeSystemEvent(typedId, typeof(CmnConfigChangedEvent), (s, e) => typed.Add(e.ChEvent));
            manager.SubscribeSystemEvent(Guid.NewGuid(), (s, e) => all.Add(e.ChEvent));

            manager.GenerateCoreEventOnServer(ConfigChanged());
            manager.GenerateCoreEventOnServer(PeopleCounted());
            Assert.Single(typed);
            Assert.Equal(2, all.Count);

            manager.UnsubscribeSystemEvent(typedId);
            manager.GenerateCoreEventOnServer(ConfigChanged());
            Assert.Single(typed);
            Assert.Equal(3, all.Count);

            manager.UnsubscribeAll();
            manager.GenerateCoreEventOnServer(ConfigChanged());
            Assert.Equal(3, all.Count);
        }

        [Fact]
        public void An_event_of_a_channel_the_program_does_not_have_is_dropped()
        {
            var manager = new SystemEventSubscriptionManager(new TestChannels(Guid.NewGuid()), new ClientRealTimeSystemEventsChannel());
            var all = new List<CoreEvent>();
            manager.SubscribeSystemEvent(Guid.NewGuid(), (s, e) => all.Add(e.ChEvent));

            manager.GenerateCoreEventOnServer(new CoreEvent(Guid.NewGuid(), new CmnConfigChangedEvent(Guid.NewGuid(), Guid.NewGuid()), EventCategories.Info, null));

            Assert.Empty(all);
        }
    }
}
