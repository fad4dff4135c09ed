extern alias face031;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Backend.Tests.ArchiveDb017;
using Backend.Tests.FaceRecognition031;
using FaceRecognition.Client;
using FaceRecognition.Client.Common;
using FaceRecognition.Commands;
using FaceRecognition.Common;
using Gardalor;
using Xunit;
using FaceChannelSettings = FaceRecognition.Settings.ChannelSettings;

namespace Backend.Tests.FaceRecognition065
{
    /// <summary>
    /// The client's face database calls sent as face commands to the server's command handler,
    /// serialized both ways as the hosts' analyst-command channel carries them.
    /// </summary>
    [Collection("Face plug-in logger")]
    public class FaceCommandChannelTests : IDisposable
    {
        private static readonly Guid ThreeDiVi = new Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0");
        private readonly string _folder = FirebirdServer.NewFolder();
        private readonly FaceChannelHost _server = new FaceChannelHost();
        private readonly Guid _channel = Guid.NewGuid();
        private readonly IPluginClientToolSet _client;

        public FaceCommandChannelTests()
        {
            FaceRecognition.LogManager.LogMgr = Recorder<IMcLogger>.Create().Object;
            var config = new FaceDatabaseConfig(Path.Combine(_folder, "FRDatabase2.fdb")) { password = FirebirdServer.Password };
            _server.Initialize(new FaceChannelSettings(), null, null, null,
                new face031::ChannelTracker(new face031::ChannelState(), new FaceCache(config, _server)));

            var faceChannel = Recorder<IChannelDescription>.Create((name, args) =>
                name == "get_Id" ? (object)_channel : name == "get_AttachedAnalysts" ? new List<Guid> { ThreeDiVi } : null).Object;
            var otherChannel = Recorder<IChannelDescription>.Create((name, args) => name == "get_AttachedAnalysts" ? new List<Guid>() : null).Object;
            var config2 = Recorder<IPluginsConfigReader>.Create((name, args) => name == "GetChannels" ? new[] { otherChannel, faceChannel } : null).Object;
            _client = Recorder<IPluginClientToolSet>.Create((name, args) =>
            {
                if (name == "get_ConfigReader")
                    return config2;
                if (name != "SendChannelsCommand" || (Guid)args[0] != ThreeDiVi)
                    return null;
                var command = (FaceCommand)OverTheWire(args[2]);
                return ((List<Guid>)args[1]).ToDictionary(id => id, id => id == _channel ? OverTheWire(_server.HandleCommandAsync(command, null).Result) : null);
            }).Object;
        }

        public void Dispose()
        {
            FirebirdSql.Data.FirebirdClient.FbConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        private static object OverTheWire(object message)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, message);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }

        [Fact]
        public void TheClientEditsAndReadsTheFaceDatabaseThroughTheAnalystOfAFaceChannel()
        {
            var provider = new FaceDatabaseRemoteProvider(ThreeDiVi, _client, Guid.Empty);
            var staff = new FaceGroup(Guid.NewGuid(), "Staff", 0);
            var patterns = new FacePatterns();
            patterns.Array.Add(new FacePattern(new ImageCompressed24Bit(new byte[] { 1, 2 }), null, new FaceCompressedIndex(new byte[] { 5 })));

            provider.AddGroupsAsync(new List<FaceGroup> { staff }).Wait();
            var person = new FaceRecord { LastName = "Ivanova", Groups = { staff } };
            provider.AddRecordAsync(person, patterns).Wait();

            var read = provider.GetRecordsAsync().Result.Single();
            Assert.Equal(new[] { "Ivanova", "Staff" }, new[] { read.LastName, read.Groups.Single().Name });
            Assert.Equal(new byte[] { 1, 2 }, provider.GetFacePatternsAsync(new List<Guid> { person.Id }).Result[person.Id].GetPortrait().Data);
            var again = Assert.Throws<AggregateException>(() => provider.AddRecordAsync(person, patterns).Wait());
            Assert.IsType<FaceCommandProcessingException>(again.InnerException);
        }

        [Fact]
        public void AnAnalystWithoutAFaceChannelIsAConnectionError()
        {
            var connection = Assert.Throws<AggregateException>(() => new FaceDatabaseRemoteProvider(Guid.NewGuid(), _client, Guid.Empty).GetGroupsAsync().Wait());
            Assert.IsType<FaceCommandConnectionException>(connection.InnerException);
        }
    }
}
