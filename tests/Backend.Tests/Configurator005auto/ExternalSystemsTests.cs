using System;
using System.Linq;
using System.Runtime.InteropServices;
using Configurator.TabAutomation.ExternalSystems;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Configurator005auto
{
    /// <summary>The external systems (event processors) that the automation tab offers a channel, and their attachment.</summary>
    public class ExternalSystemsTests
    {
        [Fact]
        public void TheRegisteredProcessorsAreListedAndAttachedToTheChannel()
        {
            PluginManager.Instance.RegisterEventProcessor(typeof(TurnstileProcessor));
            var listed = new EventProcessorsProvider().GetEventProcessors().Single(p => p.ProcessorType == typeof(TurnstileProcessor));
            Assert.Equal("Turnstiles", listed.DisplayName);

            var channel = new SecChannel { Id = Guid.NewGuid() };
            var settings = new ChannelEventProcessorsSettings(channel);
            var id = listed.ProcessorType.GUID;
            settings.AddAttachedEventProcessor(id);
            settings.AddEmptyEventProcessorSettings(id);
            Assert.True(settings.IsEventProcessorAttached(id));

            // Attached without settings yet: the entry is there and holds nothing.
            Assert.True(settings.TryGetSettings(id, out var stored));
            Assert.Null(stored);
            settings.ReplaceSettings(id, new byte[] { 1, 2 });
            Assert.True(settings.TryGetSettings(id, out stored));
            Assert.Equal(new byte[] { 1, 2 }, stored);

            settings.RemoveAttachedEventProcessor(id);
            settings.RemoveEventProcessorSettings(id);
            Assert.False(settings.IsEventProcessorAttached(id));
            Assert.False(settings.HasEventProcessorSettings(id));
        }

        [Guid("7A41C0E2-5B9D-4C3F-9E1A-2D8B6F0C4E33")]
        [PluginGUIName("Turnstiles")]
        public class TurnstileProcessor : EventProcessor
        {
            public override void Initialize(PluginSettings settings)
            {
            }

            public override PluginSettings SetSettings(PluginSettings settings)
            {
                return settings;
            }

            public override void Dispose()
            {
            }
        }
    }
}
