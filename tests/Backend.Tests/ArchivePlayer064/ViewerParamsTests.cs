using System;
using System.Collections.Generic;
using FenlaDex;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.ArchivePlayer064
{
    /// <summary>The local player's viewer parameters: the channel of an id is looked up in the archive's object tree.</summary>
    public class ViewerParamsTests
    {
        [Fact]
        public void ChannelIsFoundAnywhereInTheTreeAndAnUnknownIdKeepsTheChannelBefore()
        {
            var id = Guid.NewGuid();
            var root = new SecObject { channels = { new SecChannel { Id = Guid.NewGuid(), Name = "Hall" } } };
            var floor = new SecObject();
            floor.childObjects.Add(new SecObject { channels = { new SecChannel { Id = id, Name = "Stairs" } } });
            root.childObjects.Add(floor);
            var viewerParams = new McArchivePlayerArchiveViewerInitParams(root);

            viewerParams.SetChannelId(id);
            Assert.Equal("Stairs", viewerParams.ChannelName);
            Assert.Equal(id, viewerParams.ChannelId);

            viewerParams.SetChannelId(Guid.NewGuid());
            Assert.Equal("Stairs", viewerParams.ChannelName);
            Assert.False(viewerParams.IsArchiveDisabled);
            Assert.False(viewerParams.ArchiveExportAvailable);
        }
    }
}
