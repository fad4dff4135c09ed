using System;
using Backend.Tests.MainServer041;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.ConfigStorage027
{
    /// <summary>
    /// The storage requests of a system of several servers between two main servers (MainServer041's LicensedServer):
    /// one holds the system's storage, the other is told where it is and hands the storage requests on to it.
    /// </summary>
    public class SystemStorageTests
    {
        [Fact]
        public void A_server_told_where_the_storage_is_answers_its_id_and_address_and_a_system_attached_through_it_is_in_the_storage()
        {
            using (var storageFolder = new ServerFolder())
            using (var serverFolder = new ServerFolder())
            using (var storage = new LicensedServer(storageFolder))
            using (var server = new LicensedServer(serverFolder))
            {
                var super = AuthInfo.CreateFromStrings("admin", MD5Helper.MD5HashWithCheckEmpty("admin"));
                var sender = new ConfigProviderRequestSender(server.ServerUrl, super);
                sender.ModifyStorageLocation(super, storage.ServerUrl, storageFolder.ServerId, "test");
                Assert.Equal(storageFolder.ServerId, sender.GetStorageId());
                Assert.Equal(storage.ServerUrl, sender.GetStorageUrl(false));
                var attached = new CommonConfig { Id = Guid.NewGuid(), RevId = Guid.NewGuid(), Name = "attached system" };
                var attachedServerId = Guid.NewGuid();
                attached.Servers.Add(new SecServer { Id = attachedServerId, Name = "attached", Ip = "127.0.0.1", Port = 1 });

                sender.SendAttachSystemToStorage(attached);

                Assert.Equal(ServerAttachmentStatus.Attached, sender.ReceiveServerAttachmentStatus(attachedServerId));
                Assert.Equal(ServerAttachmentStatus.Attached, sender.ReceiveServerAttachmentStatus(storageFolder.ServerId));
                Assert.Equal(ServerAttachmentStatus.NotAttached, sender.ReceiveServerAttachmentStatus(serverFolder.ServerId));
                Assert.Throws<ConfigStorageServerAlreadyExistsException>(() => sender.SendAttachSystemToStorage(attached));
            }
        }
    }
}
