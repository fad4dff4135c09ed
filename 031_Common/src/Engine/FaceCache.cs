using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FaceRecognition;
using FaceRecognition.Common;
using FaceRecognition.Server.Common;
using FirebirdSql.Data.FirebirdClient;

/// <summary>
/// The face database (FRDatabase2.fdb on a Firebird server): groups, persons with their groups, and
/// the photos of each person with the face index made from each photo. The database and its
/// tables are made on first use when they are not there.
/// </summary>
internal class FaceCache
{
    private const string Schema = @"
CREATE TABLE FACE_GROUPS (ID CHAR(36) NOT NULL PRIMARY KEY, NAME VARCHAR(256), COLOR INTEGER, INTERCEPT SMALLINT);
CREATE TABLE FACE_RECORDS (ID CHAR(36) NOT NULL PRIMARY KEY, USER_ID INTEGER, LAST_NAME VARCHAR(256),
    FIRST_NAME VARCHAR(256), PATRONYMIC VARCHAR(256), ADDITIONAL_INFO VARCHAR(4000));
CREATE TABLE FACE_RECORD_GROUPS (RECORD_ID CHAR(36) NOT NULL, GROUP_ID CHAR(36) NOT NULL, PRIMARY KEY (RECORD_ID, GROUP_ID));
CREATE TABLE FACE_PATTERNS (RECORD_ID CHAR(36) NOT NULL, PATTERN_NO INTEGER NOT NULL, IS_PORTRAIT SMALLINT,
    PHOTO BLOB SUB_TYPE 0, FRAME BLOB SUB_TYPE 0, FACE_INDEX BLOB SUB_TYPE 0, PRIMARY KEY (RECORD_ID, PATTERN_NO))";

    private readonly FaceDatabaseConfig _config;
    private readonly IFaceChannel _channel;
    private readonly object _openLock = new object();
    private bool _isChecked;

    /// <param name="channel">The channel whose face commands this database serves.</param>
    public FaceCache(FaceDatabaseConfig config, IFaceChannel channel)
    {
        _config = config;
        _channel = channel;
    }

    public FaceDataSet Load()
    {
        using (var connection = Open())
        {
            var groups = ReadGroups(connection);
            var records = ReadRecords(connection, groups);
            var binaryData = new List<FaceRecordBinaryData>();
            Read(connection, "SELECT RECORD_ID, PHOTO, FACE_INDEX FROM FACE_PATTERNS ORDER BY RECORD_ID, PATTERN_NO", null, r =>
                binaryData.Add(new FaceRecordBinaryData(Guid.Parse(r.GetString(0)), new ImageCompressed24Bit(Bytes(r, 1)),
                    new FaceCompressedIndex(Bytes(r, 2)))));
            return new FaceDataSet(groups, records, binaryData);
        }
    }

    public List<FaceGroup> GetGroups()
    {
        using (var connection = Open())
            return ReadGroups(connection);
    }

    public List<FaceRecord> GetRecords()
    {
        using (var connection = Open())
            return ReadRecords(connection, ReadGroups(connection));
    }

    public void AddGroups(IEnumerable<FaceGroup> groups)
    {
        Write(t => groups.ToList().ForEach(g => Execute(t, "INSERT INTO FACE_GROUPS (ID, NAME, COLOR, INTERCEPT) VALUES (@id, @name, @color, @intercept)",
            ("@id", g.Id.ToString()), ("@name", g.Name), ("@color", g.Color), ("@intercept", g.Intercept ? 1 : 0))));
    }

    public void UpdateGroups(IEnumerable<FaceGroup> groups)
    {
        Write(t => groups.ToList().ForEach(g => Execute(t, "UPDATE FACE_GROUPS SET NAME = @name, COLOR = @color, INTERCEPT = @intercept WHERE ID = @id",
            ("@id", g.Id.ToString()), ("@name", g.Name), ("@color", g.Color), ("@intercept", g.Intercept ? 1 : 0))));
    }

    /// <summary>Removes the groups and takes the persons out of them.</summary>
    public void RemoveGroups(IEnumerable<Guid> groupIds)
    {
        Write(t =>
        {
            foreach (var id in groupIds)
            {
                Execute(t, "DELETE FROM FACE_RECORD_GROUPS WHERE GROUP_ID = @id", ("@id", id.ToString()));
                Execute(t, "DELETE FROM FACE_GROUPS WHERE ID = @id", ("@id", id.ToString()));
            }
        });
    }

    /// <summary>
    /// Writes a person with its groups and, when given, its photos (null keeps the stored ones).
    /// A new person must not be there yet; an updated one must be.
    /// </summary>
    public void SavePerson(FaceRecord person, FacePatterns patterns, bool isNew)
    {
        Write(t =>
        {
            var values = new (string, object)[]
            {
                ("@id", person.Id.ToString()), ("@userId", person.UserId), ("@lastName", person.LastName), ("@firstName", person.FirstName),
                ("@patronymic", person.Patronymic), ("@info", person.AdditionalInfo),
            };
            if (isNew)
            {
                Execute(t, "INSERT INTO FACE_RECORDS (ID, USER_ID, LAST_NAME, FIRST_NAME, PATRONYMIC, ADDITIONAL_INFO) " +
                    "VALUES (@id, @userId, @lastName, @firstName, @patronymic, @info)", values);
            }
            else if (Execute(t, "UPDATE FACE_RECORDS SET USER_ID = @userId, LAST_NAME = @lastName, FIRST_NAME = @firstName, " +
                "PATRONYMIC = @patronymic, ADDITIONAL_INFO = @info WHERE ID = @id", values) == 0)
            {
                throw new FaceException($"No person {person.Id} in the face database.");
            }

            Execute(t, "DELETE FROM FACE_RECORD_GROUPS WHERE RECORD_ID = @id", ("@id", person.Id.ToString()));
            foreach (var group in person.Groups.Distinct())
            {
                Execute(t, "INSERT INTO FACE_RECORD_GROUPS (RECORD_ID, GROUP_ID) VALUES (@id, @groupId)",
                    ("@id", person.Id.ToString()), ("@groupId", group.Id.ToString()));
            }

            if (patterns == null)
            {
                return;
            }

            Execute(t, "DELETE FROM FACE_PATTERNS WHERE RECORD_ID = @id", ("@id", person.Id.ToString()));
            for (int i = 0; i < patterns.Array.Count; i++)
            {
                var pattern = patterns.Array[i];
                Execute(t, "INSERT INTO FACE_PATTERNS (RECORD_ID, PATTERN_NO, IS_PORTRAIT, PHOTO, FRAME, FACE_INDEX) " +
                    "VALUES (@id, @position, @portrait, @photo, @frame, @index)",
                    ("@id", person.Id.ToString()), ("@position", i), ("@portrait", i == patterns.PortraitIndex ? 1 : 0),
                    ("@photo", pattern.CompressedPhoto?.Data), ("@frame", pattern.CompressedFrame?.Data), ("@index", pattern.BinaryIndex.Bytes));
            }
        });
    }

    public void RemovePersons(IEnumerable<Guid> personIds)
    {
        Write(t =>
        {
            foreach (var id in personIds)
            {
                foreach (var table in new[] { "FACE_PATTERNS", "FACE_RECORD_GROUPS" })
                    Execute(t, $"DELETE FROM {table} WHERE RECORD_ID = @id", ("@id", id.ToString()));
                Execute(t, "DELETE FROM FACE_RECORDS WHERE ID = @id", ("@id", id.ToString()));
            }
        });
    }

    /// <summary>The photos of each person asked for that has any, in their stored order.</summary>
    public Dictionary<Guid, FacePatterns> GetPatterns(IEnumerable<Guid> personIds)
    {
        var result = new Dictionary<Guid, FacePatterns>();
        using (var connection = Open())
        {
            foreach (var id in personIds.Distinct())
            {
                var patterns = new FacePatterns();
                Read(connection, "SELECT IS_PORTRAIT, PHOTO, FRAME, FACE_INDEX FROM FACE_PATTERNS WHERE RECORD_ID = @id ORDER BY PATTERN_NO",
                    new[] { ("@id", (object)id.ToString()) }, r =>
                    {
                        if (!r.IsDBNull(0) && r.GetInt16(0) == 1)
                            patterns.PortraitIndex = patterns.Array.Count;
                        patterns.Array.Add(new FacePattern(Image(r, 1), Image(r, 2), new FaceCompressedIndex(Bytes(r, 3))));
                    });
                if (patterns.Array.Count > 0)
                    result[id] = patterns;
            }
        }
        return result;
    }

    /// <summary>The portrait photo of each person asked for that has photos.</summary>
    public Dictionary<Guid, ImageCompressed24Bit> GetPortraits(IEnumerable<Guid> personIds)
    {
        return GetPatterns(personIds).ToDictionary(p => p.Key, p => p.Value.GetPortrait());
    }

    private static List<FaceGroup> ReadGroups(FbConnection connection)
    {
        var groups = new List<FaceGroup>();
        Read(connection, "SELECT ID, NAME, COLOR, INTERCEPT FROM FACE_GROUPS ORDER BY NAME", null, r =>
            groups.Add(new FaceGroup(Guid.Parse(r.GetString(0)), Text(r, 1), r.IsDBNull(2) ? 0 : r.GetInt32(2), !r.IsDBNull(3) && r.GetInt16(3) == 1)));
        return groups;
    }

    private static List<FaceRecord> ReadRecords(FbConnection connection, List<FaceGroup> groups)
    {
        var records = new List<FaceRecord>();
        Read(connection, "SELECT ID, USER_ID, LAST_NAME, FIRST_NAME, PATRONYMIC, ADDITIONAL_INFO FROM FACE_RECORDS ORDER BY LAST_NAME, FIRST_NAME", null, r =>
            records.Add(new FaceRecord
            {
                Id = Guid.Parse(r.GetString(0)),
                UserId = r.IsDBNull(1) ? 0 : r.GetInt32(1),
                LastName = Text(r, 2),
                FirstName = Text(r, 3),
                Patronymic = Text(r, 4),
                AdditionalInfo = Text(r, 5),
            }));
        var byId = records.ToDictionary(r => r.Id);
        Read(connection, "SELECT RECORD_ID, GROUP_ID FROM FACE_RECORD_GROUPS", null, r =>
        {
            var group = groups.FirstOrDefault(g => g.Id == Guid.Parse(r.GetString(1)));
            if (group != null && byId.TryGetValue(Guid.Parse(r.GetString(0)), out var record))
                record.Groups.Add(group);
        });
        return records;
    }

    private FbConnection Open()
    {
        lock (_openLock)
        {
            if (!_isChecked)
            {
                CreateIfMissing();
                _isChecked = true;
            }
        }
        var connection = new FbConnection(_config.ConnectionString);
        connection.Open();
        return connection;
    }

    private void CreateIfMissing()
    {
        if (_config.IsLocalhost && !File.Exists(_config.DatabasePath))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_config.DatabasePath)));
            FbConnection.CreateDatabase(_config.ConnectionString);
        }

        using (var connection = new FbConnection(_config.ConnectionString))
        {
            connection.Open();
            using (var command = new FbCommand("SELECT COUNT(*) FROM RDB$RELATIONS WHERE RDB$RELATION_NAME = 'FACE_GROUPS'", connection))
            {
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return;
            }
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var statement in Schema.Split(';'))
                {
                    using (var command = new FbCommand(statement, connection, transaction))
                        command.ExecuteNonQuery();
                }
                transaction.Commit();
            }
        }
    }

    private void Write(Action<FbTransaction> write)
    {
        using (var connection = Open())
        using (var transaction = connection.BeginTransaction())
        {
            write(transaction);
            transaction.Commit();
        }
    }

    private static int Execute(FbTransaction transaction, string sql, params (string Name, object Value)[] values)
    {
        using (var command = new FbCommand(sql, transaction.Connection, transaction))
        {
            foreach (var value in values)
                command.Parameters.AddWithValue(value.Name, value.Value ?? DBNull.Value);
            return command.ExecuteNonQuery();
        }
    }

    private static void Read(FbConnection connection, string sql, (string Name, object Value)[] values, Action<FbDataReader> read)
    {
        using (var command = new FbCommand(sql, connection))
        {
            foreach (var value in values ?? new (string, object)[0])
                command.Parameters.AddWithValue(value.Name, value.Value);
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    read(reader);
            }
        }
    }

    private static string Text(FbDataReader reader, int column) => reader.IsDBNull(column) ? string.Empty : reader.GetString(column);

    private static byte[] Bytes(FbDataReader reader, int column) => reader.IsDBNull(column) ? null : (byte[])reader.GetValue(column);

    private static ImageCompressed24Bit Image(FbDataReader reader, int column) => reader.IsDBNull(column) ? null : new ImageCompressed24Bit(Bytes(reader, column));
}
