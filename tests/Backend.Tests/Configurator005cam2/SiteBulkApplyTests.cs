using System;
using System.Collections.Generic;
using Configurator;
using Configurator.Common;
using Configurator.TabCamerasForSecObject;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005cam2
{
    /// <summary>
    /// The site editor's apply: the settings typed for the site go to the edited copies of its cameras, and the copies'
    /// settings back onto the site's own cameras, matched by id.
    /// </summary>
    public class SiteBulkApplyTests
    {
        private class NoServerRights : IAccessRightProvider
        {
            public bool CanCurrentUserModifyChannelSettings(Guid channelId) => true;
            public bool CanCurrentUserModifyGeneralServer(Guid channelId) => false;
            public bool CanCurrentUserModifyReplicationServer(Guid channelId) => false;
            public bool CanCurrentUserModifyReservedServer(Guid channelId) => false;
        }

        [Fact]
        public void ApplyNewSettings_CommitsTheSiteValuesAndCopiesThemOntoTheCameras()
        {
            var original = new SecChannel { Id = Guid.NewGuid(), ArchiveEnabled = false, ArcRecTemp = 25 };
            var untouched = new SecChannel { Id = Guid.NewGuid(), ArcRecTemp = 25 };
            var copy = new SecChannel { Id = original.Id, ArchiveEnabled = true, ArcRecTempEnabled = true, ArcRecTemp = 25, Login = "new" };
            var stranger = new SecChannel { Id = Guid.NewGuid(), Login = "stranger" };
            var copies = new List<SecChannel> { copy, stranger };
            var config = new CommonConfig();
            var site = new ObjectSettings(copies, "site", new DeviceInfoProvider(), config, new ChannelServerProvider(config, null));

            // A value typed in a text field for the site is taken at apply, before the copies are read.
            site.ChannelArchiveSettings.ArcRecTemp = 5;
            GroupEditorApplier.ApplyNewSettings(new List<SecChannel> { original, untouched }, copies, new NoServerRights(), site);

            Assert.True(original.ArchiveEnabled);
            Assert.Equal(5, original.ArcRecTemp);
            Assert.Equal("new", original.Login);
            // A camera that was not edited keeps its settings; an edited copy of no camera of the site adds none.
            Assert.Equal(25, untouched.ArcRecTemp);
            Assert.NotEqual("stranger", untouched.Login);
        }
    }
}
