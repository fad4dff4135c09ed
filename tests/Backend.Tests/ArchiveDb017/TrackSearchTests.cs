using System;
using System.Collections.Generic;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace Backend.Tests.ArchiveDb017
{
    public class TrackSearchTests : IDisposable
    {
        private static readonly Guid Source = Guid.NewGuid();
        private static readonly Guid OtherSource = Guid.NewGuid();
        private static readonly Guid CrossingTrack = Guid.NewGuid();
        private static readonly Guid OtherTrack = Guid.NewGuid();
        private readonly string _folder = FirebirdServer.NewFolder();
        private readonly FbConnection _connection;

        public TrackSearchTests()
        {
            string connectionString = FirebirdServer.ConnectionString(Path.Combine(_folder, "tracks.fdb"));
            TrackSearchProcedure.CreateDatabase(connectionString);
            _connection = new FbConnection(connectionString);
            _connection.Open();
            // A track moving right across x = 100 at time 1000, with its motion object.
            AddElement(CrossingTrack, Source, 1000, 90, 50, 110, 50);
            AddMotionObject(CrossingTrack, 1000, new byte[] { 1, 2, 3 });
            // A track that stays left of x = 100, and the crossing move again on another source.
            AddElement(OtherTrack, Source, 1000, 20, 50, 40, 50);
            AddElement(OtherTrack, OtherSource, 1000, 90, 50, 110, 50);
        }

        public void Dispose()
        {
            _connection.Dispose();
            FbConnection.ClearAllPools();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        [Fact]
        public void PlainSearchReturnsTheTracksThatCrossTheLineAndNoneForAMiss()
        {
            var search = TrackSearchProcedure.Create(false);
            Assert.Equal("FINDTRACKS", search.ProcedureName);

            Assert.Equal(new[] { CrossingTrack }, Search(search, 100, 0, 100, 200, 0, 0, 2000));
            // A line that no move crosses, and a time span that holds no element.
            Assert.Empty(Search(search, 300, 0, 300, 200, 0, 0, 2000));
            Assert.Empty(Search(search, 100, 0, 100, 200, 0, 2000, 3000));
        }

        [Fact]
        public void DirectionKeepsOnlyTheMovesThatCrossTheLineThatWay()
        {
            var search = TrackSearchProcedure.Create(false);
            // The move goes from x 90 to x 110; the line runs up the screen.
            Assert.Single(Search(search, 100, 0, 100, 200, 1, 0, 2000));
            Assert.Empty(Search(search, 100, 0, 100, 200, -1, 0, 2000));
        }

        [Fact]
        public void IndexedSearchReturnsTheMotionObjectDataOfTheTrack()
        {
            var search = TrackSearchProcedure.Create(true);
            Assert.Equal("FINDTRACKSWITHINDEXDATA", search.ProcedureName);
            using (FbCommand cmd = _connection.CreateCommand())
            using (FbDataReader reader = search.ExecuteSearch(cmd, Source, 100, 0, 100, 200, 0, 0, 2000, 10, 0, 1000, 0, 1000, 0, 1000, 0, 1000))
            {
                Assert.True(reader.Read());
                Assert.Equal(CrossingTrack, reader.GetGuid(reader.GetOrdinal("TRACKIDRES")));
                Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])reader["DATA"]);
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void BothSearchesReturnTheFileOfTheElement()
        {
            Guid file = Guid.NewGuid();
            Execute("update TRACKELEMENT set FILEPOS = 4096, FILEID = @file where ID = @id", ("@file", file), ("@id", CrossingTrack));
            foreach (bool indexed in new[] { false, true })
                using (FbCommand cmd = _connection.CreateCommand())
                using (FbDataReader reader = TrackSearchProcedure.Create(indexed).ExecuteSearch(cmd, Source, 100, 0, 100, 200, 0, 0, 2000, 10, 0, 1000, 0, 1000, 0, 1000, 0, 1000))
                {
                    Assert.True(reader.Read());
                    Assert.Equal(4096L, reader.GetInt64(reader.GetOrdinal("FILEPOSRES")));
                    Assert.Equal(file, reader.GetGuid(reader.GetOrdinal("FILEIDRES")));
                }
        }

        private List<Guid> Search(TrackSearchProcedure search, int x1, int y1, int x2, int y2, int direction, long t0, long tk)
        {
            var tracks = new List<Guid>();
            using (FbCommand cmd = _connection.CreateCommand())
            using (FbDataReader reader = search.ExecuteSearch(cmd, Source, x1, y1, x2, y2, direction, t0, tk, 10, 0, 1000, 0, 1000, 0, 1000, 0, 1000))
            {
                while (reader.Read())
                    tracks.Add(reader.GetGuid(reader.GetOrdinal("TRACKIDRES")));
            }
            return tracks;
        }

        private void AddElement(Guid track, Guid source, long time, int x, int y, int xNext, int yNext)
        {
            Execute("insert into TRACKELEMENT (ID, SRCID, TIMESTMP, FIRSTTIME, COMMENT, ALARM, X, Y, W, H, XNEXT, YNEXT, WNEXT, HNEXT) " +
                    "values (@id, @src, @t, @t, 'track', 0, @x, @y, 10, 10, @xn, @yn, 10, 10)",
                ("@id", track), ("@src", source), ("@t", time), ("@x", x), ("@y", y), ("@xn", xNext), ("@yn", yNext));
        }

        private void AddMotionObject(Guid track, long time, byte[] data)
        {
            Guid motionObject = Guid.NewGuid();
            Execute("insert into MOTIONOBJECTS (ID, TIMESTMP, DATA) values (@id, @t, @data)", ("@id", motionObject), ("@t", time), ("@data", data));
            Execute("insert into TRACKMOLINK (TRACKID, MOTIONOBJECTID) values (@track, @mo)", ("@track", track), ("@mo", motionObject));
        }

        private void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using (FbCommand cmd = new FbCommand(sql, _connection))
            {
                foreach (var p in parameters)
                    cmd.Parameters.Add(p.Value is Guid ? new FbParameter(p.Name, FbDbType.Guid) { Value = p.Value } : new FbParameter(p.Name, p.Value));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
