using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoVPRSPlugin;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using PlateRecognition.Commands;
using PlateRecognition.Common;

namespace PlateRecognition
{
    /// <summary>
    /// The car database of the plate plug-ins (missing from the repository, written from its callers: the report
    /// reader and the car commands of the client): groups and cars with their owners, in a Firebird database on the
    /// server that the plug-in's general settings name; the database file is created with its tables
    /// (CarDatabase.sql) on first use. The server side of the car commands.
    /// </summary>
    public sealed class CarDatabaseProvider
    {
        private static readonly TimeSpan CacheAge = TimeSpan.FromMinutes(1);
        private readonly object _sync = new object();
        private List<CarRecord> _cache;
        private DateTime _cachedAt;
        private bool _created;

        public CarDatabaseProvider(GeneralSettings settings, string databaseFile)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            DatabaseFile = databaseFile ?? throw new ArgumentNullException(nameof(databaseFile));
            ConnectionString = new FbConnectionStringBuilder
            {
                DataSource = settings.IpAddress,
                Port = settings.Port,
                Database = databaseFile,
                UserID = settings.User,
                Password = settings.Password,
                Charset = "UTF8",
                Dialect = 3,
            }.ToString();
        }

        public string DatabaseFile { get; }

        private string ConnectionString { get; }

        /// <summary>The cars, read again when the last read is a minute old or the database changed since.</summary>
        public List<CarRecord> GetCachedCarRecords()
        {
            lock (_sync)
            {
                if (_cache == null || DateTime.UtcNow - _cachedAt > CacheAge)
                {
                    _cache = GetCarRecords();
                    _cachedAt = DateTime.UtcNow;
                }
                return _cache.ToList();
            }
        }

        public List<CarGroup> GetGroups()
        {
            using (var connection = Open())
            using (var command = new FbCommand("SELECT ID, NAME, COLOR, INTERCEPT, OPEN_BARRIER FROM CAR_GROUPS ORDER BY NAME", connection))
            using (var reader = command.ExecuteReader())
            {
                var groups = new List<CarGroup>();
                while (reader.Read())
                    groups.Add(new CarGroup(Guid.Parse(reader.GetString(0)), reader.GetString(1), reader.GetInt32(2), reader.GetBoolean(3), reader.GetBoolean(4)));
                return groups;
            }
        }

        /// <summary>The cars with their groups.</summary>
        public List<CarRecord> GetCarRecords()
        {
            var groups = GetGroups().ToDictionary(g => g.Id);
            using (var connection = Open())
            {
                var records = new Dictionary<Guid, CarRecord>();
                using (var command = new FbCommand("SELECT ID, PLATE, MODEL, COLOR, OWNER_FIRST_NAME, OWNER_SECOND_NAME, OWNER_THIRD_NAME, ADDITIONAL_INFO FROM CAR_RECORDS ORDER BY PLATE", connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var record = new CarRecord
                        {
                            Id = Guid.Parse(reader.GetString(0)),
                            LicensePlateNumber = reader.GetString(1),
                            CarModel = Text(reader, 2),
                            CarColor = Text(reader, 3),
                            CarOwnerFirstName = Text(reader, 4),
                            CarOwnerSecondName = Text(reader, 5),
                            CarOwnerThirdName = Text(reader, 6),
                            AdditionalInfo = Text(reader, 7),
                        };
                        records.Add(record.Id, record);
                    }
                using (var command = new FbCommand("SELECT RECORD_ID, GROUP_ID FROM CAR_RECORD_GROUPS", connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        if (records.TryGetValue(Guid.Parse(reader.GetString(0)), out var record) && groups.TryGetValue(Guid.Parse(reader.GetString(1)), out var group))
                            record.Groups.Add(group);
                return records.Values.ToList();
            }
        }

        public void AddGroup(CarGroup group) => Execute(
            "INSERT INTO CAR_GROUPS (ID, NAME, COLOR, INTERCEPT, OPEN_BARRIER) VALUES (@Id, @Name, @Color, @Intercept, @OpenBarrier)", GroupParameters(group));

        public void UpdateGroup(CarGroup group) => Execute(
            "UPDATE CAR_GROUPS SET NAME = @Name, COLOR = @Color, INTERCEPT = @Intercept, OPEN_BARRIER = @OpenBarrier WHERE ID = @Id", GroupParameters(group));

        /// <summary>The group goes, and with it the cars' membership of it.</summary>
        public void RemoveGroup(CarGroup group) => Execute("DELETE FROM CAR_GROUPS WHERE ID = @Id", ("@Id", group.Id.ToString()));

        public void AddRecord(CarRecord record)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                Execute(connection, transaction, "INSERT INTO CAR_RECORDS (ID, PLATE, MODEL, COLOR, OWNER_FIRST_NAME, OWNER_SECOND_NAME, OWNER_THIRD_NAME, ADDITIONAL_INFO) " +
                    "VALUES (@Id, @Plate, @Model, @Color, @FirstName, @SecondName, @ThirdName, @AdditionalInfo)", RecordParameters(record));
                AddMemberships(connection, transaction, record);
                transaction.Commit();
            }
            Changed();
        }

        public void UpdateRecord(CarRecord record)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                Execute(connection, transaction, "UPDATE CAR_RECORDS SET PLATE = @Plate, MODEL = @Model, COLOR = @Color, OWNER_FIRST_NAME = @FirstName, " +
                    "OWNER_SECOND_NAME = @SecondName, OWNER_THIRD_NAME = @ThirdName, ADDITIONAL_INFO = @AdditionalInfo WHERE ID = @Id", RecordParameters(record));
                Execute(connection, transaction, "DELETE FROM CAR_RECORD_GROUPS WHERE RECORD_ID = @Id", ("@Id", record.Id.ToString()));
                AddMemberships(connection, transaction, record);
                transaction.Commit();
            }
            Changed();
        }

        public void RemoveRecord(CarRecord record) => Execute("DELETE FROM CAR_RECORDS WHERE ID = @Id", ("@Id", record.Id.ToString()));

        /// <summary>
        /// Serves a car command of the client: the result of its kind, marked failed (and logged) when the database
        /// refuses; null for a command that is not about the car database.
        /// </summary>
        public CarCommandResult ProcessCommand(CarCommand command)
        {
            try
            {
                switch (command)
                {
                    case GetRecordsComand _:
                        return new GetRecordsComandResult(GetCarRecords().ToArray());
                    case GetGroupsCommand _:
                        return new GetGroupsCommandResult(GetGroups().ToArray());
                    case AddRecordCommand c:
                        AddRecord(c.CarRecord);
                        break;
                    case UpdateRecordCommand c:
                        UpdateRecord(c.CarRecord);
                        break;
                    case RemoveRecordCommand c:
                        RemoveRecord(c.CarRecord);
                        break;
                    case AddGroupCommand c:
                        AddGroup(c.CarGroup);
                        break;
                    case UpdateGroupCommand c:
                        UpdateGroup(c.Group);
                        break;
                    case RemoveGroupCommand c:
                        RemoveGroup(c.CarGroup);
                        break;
                    default:
                        return null;
                }
                return new CarCommandResult();
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger?.LogException(ex, $"Car database: {command.GetType().Name} failed.");
                switch (command)
                {
                    case GetRecordsComand _:
                        return new GetRecordsComandResult(new CarRecord[0], isCommandFail: true);
                    case GetGroupsCommand _:
                        return new GetGroupsCommandResult(new CarGroup[0], isCommandFail: true);
                    default:
                        return new CarCommandResult(isCommandFail: true);
                }
            }
        }

        private static string Text(FbDataReader reader, int column) => reader.IsDBNull(column) ? string.Empty : reader.GetString(column);

        private static (string, object)[] GroupParameters(CarGroup group) => new (string, object)[]
        {
            ("@Id", group.Id.ToString()), ("@Name", group.Name ?? string.Empty), ("@Color", group.Color),
            ("@Intercept", group.Intercept), ("@OpenBarrier", group.OpenBarrier),
        };

        private static (string, object)[] RecordParameters(CarRecord record) => new (string, object)[]
        {
            ("@Id", record.Id.ToString()), ("@Plate", record.LicensePlateNumber ?? string.Empty), ("@Model", record.CarModel),
            ("@Color", record.CarColor), ("@FirstName", record.CarOwnerFirstName), ("@SecondName", record.CarOwnerSecondName),
            ("@ThirdName", record.CarOwnerThirdName), ("@AdditionalInfo", record.AdditionalInfo),
        };

        private static void AddMemberships(FbConnection connection, FbTransaction transaction, CarRecord record)
        {
            foreach (var group in (record.Groups ?? new List<CarGroup>()).Select(g => g.Id).Distinct())
                Execute(connection, transaction, "INSERT INTO CAR_RECORD_GROUPS (RECORD_ID, GROUP_ID) VALUES (@RecordId, @GroupId)",
                    ("@RecordId", record.Id.ToString()), ("@GroupId", group.ToString()));
        }

        /// <summary>Runs a change; one that changes no row (a car or group that is not there) is an error.</summary>
        private void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using (var connection = Open())
                Execute(connection, null, sql, parameters);
            Changed();
        }

        private static void Execute(FbConnection connection, FbTransaction transaction, string sql, params (string Name, object Value)[] parameters)
        {
            using (var command = new FbCommand(sql, connection, transaction))
            {
                foreach (var (name, value) in parameters)
                    command.Parameters.AddWithValue(name, value ?? DBNull.Value);
                if (command.ExecuteNonQuery() == 0 && !sql.StartsWith("DELETE FROM CAR_RECORD_GROUPS", StringComparison.Ordinal))
                    throw new InvalidOperationException("No such car or group.");
            }
        }

        private void Changed()
        {
            lock (_sync)
                _cache = null;
        }

        /// <summary>A connection to the database, created with its tables when the server has no such file yet.</summary>
        private FbConnection Open()
        {
            lock (_sync)
            {
                if (!_created)
                {
                    if (!Exists())
                        Create();
                    _created = true;
                }
            }
            var connection = new FbConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        private bool Exists()
        {
            try
            {
                using (var connection = new FbConnection(ConnectionString))
                    connection.Open();
                return true;
            }
            catch (FbException ex) when (ex.ErrorCode == 335544344)
            {
                // isc_io_error: the server has no such database file.
                return false;
            }
        }

        private void Create()
        {
            FbConnection.CreateDatabase(ConnectionString);
            string schema;
            using (var stream = typeof(CarDatabaseProvider).Assembly.GetManifestResourceStream("PlateRecognition.CarDatabase.sql"))
            using (var reader = new StreamReader(stream))
                schema = reader.ReadToEnd();
            var script = new FbScript(schema);
            script.Parse();
            using (var connection = new FbConnection(ConnectionString))
            {
                connection.Open();
                var batch = new FbBatchExecution(connection);
                batch.AppendSqlStatements(script);
                batch.Execute();
            }
        }
    }
}
