/*
 * Polls the SQL Server table dbo.pLogData on a background thread and raises an
 * OrionRecognizedEvent for each new row. Initialize loads the set of already delivered event GUIDs
 * from a binary file, then starts GenerateOrionEvents, which reloads that set, builds a connection
 * string from OrionSettings and repeatedly opens a connection and calls ReadFromBd. ReadFromBd
 * fetches rows from the last five minutes, skips GUIDs already in the set, hands the rest to
 * GenerateOrionEvent, then saves the set and prunes old entries. SetSettings shows the settings
 * dialog separately, and Dispose stops the worker.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace OrionPlugin
{
    [PluginHasSettings]
    [PluginGUILocalizedName("OrionPlugin.EventGenerator")]
    
    [Guid("BBC8E094-EBDD-41D0-8646-2A43ED894A5B")]
    public class OrionEventProcessor : EventProcessor
    {
        //Загружаем старые события, чтобы не получить старые при подключении к серверу
        [Serializable] private class OrionEvents
        {
            private readonly Dictionary<Guid, DateTime> _events = new Dictionary<Guid, DateTime>();

            public Dictionary<Guid, DateTime> Events
            {
                get { return _events; }
            }
        }

        private const string ConfigName = "OrionProConfig";
        private const string DirectoryForConfigs = "LTVGORIZONTConfig";
        /// <summary>
        /// Written by Dispose on the caller's thread and read by the worker loop, hence volatile.
        /// </summary>
        private volatile bool _terminated;
        private readonly string _appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private WindowPluginViewModel _windowPluginVm;
        private Thread _workThread;
        private OrionEvents _orionEvents = new OrionEvents();
        
        /// <summary>
        /// Full path of the file holding the delivered-event set; the shown code reads and writes
        /// it only through the host's transaction manager.
        /// </summary>
        private string FileName { get { return Path.Combine(_appDataPath, DirectoryForConfigs, ConfigName); } }
        
        public override void Initialize(PluginSettings settings)
        {
            // Runs on the calling thread and can block, polling every 5 s, until the host has
            // supplied the transaction manager.
            GetOldEventsFromFile();
            
            // The settings go in as the thread argument and are unpacked in GenerateOrionEvents.
            _workThread = ThreadUtils.CreateThread(GenerateOrionEvents, "OrionEventsProcessor", SDKCommon.DefaultPluginThreadPriority);
            _workThread.Start(settings);
        }
        
        /// <summary>
        /// Shows the dialog modally; the incoming settings change only when it closes with
        /// DialogResult true, otherwise they are returned as they came.
        /// </summary>
        public override PluginSettings SetSettings(PluginSettings settings)
        {
            WindowPluginView window = new WindowPluginView();
            OrionSettings ConfigSettings = new OrionSettings();
            // A missing or non-OrionSettings value falls back to a default instance with empty
            // strings.
            if (settings.channelSpecificSettings != null)
                ConfigSettings = settings.channelSpecificSettings as OrionSettings ?? new OrionSettings();
            
            _windowPluginVm = new WindowPluginViewModel(ConfigSettings);
            window.DataContext = _windowPluginVm;
            
            window.ShowDialog();
            if (window.DialogResult == true)
            {
                settings.channelSpecificSettings = _windowPluginVm.GetOrionSettings();
            }
            return settings;
        }
        
        private void GetOldEventsFromFile()
        {
            // Waits for OrionPluginDefinition.Initialize to assign the manager, with no timeout.
            while (FileTransactionManager.TransactionManager == null)
            {
                Thread.Sleep(5000);
            }
            
            try
            {
                // Layout: an Int32 count, then per entry 16 GUID bytes and an Int64 from
                // DateTime.ToBinary, matching SaveOldEventsToFile; two entries take 4 + 2 × 24 =
                // 52 bytes.
                if (FileTransactionManager.TransactionManager.IsFileExists(FileName))
                {
                    using (MemoryStream memoryString = new MemoryStream(FileTransactionManager.TransactionManager.ReadWithTransaction(FileName)))
                    using (BinaryReader reader = new BinaryReader(memoryString))
                    {
                        OrionEvents orionEvents = new OrionEvents();
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            Guid guid = new Guid(reader.ReadBytes(16));
                            DateTime time = DateTime.FromBinary(reader.ReadInt64());
                            // Indexer assignment lets a repeated GUID overwrite the earlier entry
                            // instead of throwing.
                            orionEvents.Events[guid] = time;
                        }
                        // The live set is replaced only after the whole file has been read; a read
                        // error leaves an empty set from the catch below.
                        _orionEvents = orionEvents;
                    }
                }
            }
            catch (Exception e)
            {
                CynobexLogMgr.LogError("Не удалось считать с диска данные о старых событиях " + e);
                _orionEvents = new OrionEvents();
            }
        }
        
        private void SaveOldEventsToFile()
        {
            try
            {
                using (MemoryStream memoryString = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(memoryString))
                {
                    // Entries are written in dictionary enumeration order; the reader does not
                    // depend on that order.
                    writer.Write(_orionEvents.Events.Count);
                    foreach (var pair in _orionEvents.Events)
                    {
                        writer.Write(pair.Key.ToByteArray());
                        writer.Write(pair.Value.ToBinary());
                    }
                    writer.Flush();
                    // The whole buffer goes to the transaction manager in one call; a failure is
                    // logged and not retried until the next save.
                    FileTransactionManager.TransactionManager.WriteWithTransaction(FileName, memoryString.ToArray());
                }
            }
            catch (Exception e)
            {
                CynobexLogMgr.LogError("Не удалось сохранить данные о старых событиях " + e);
            }
        }
        
        /// <summary>
        /// Returns -1 for any text that is not an Int32; a NULL column arrives as DBNull, whose
        /// ToString is empty, so it also gives -1, the same as a stored -1.
        /// </summary>
        private int FromBDToInt(string s)
        {
            int res;
            if (Int32.TryParse(s, out res))
                return res;

            return -1;
        }
        
        private void GenerateOrionEvent(SqlDataReader db)
        {
            // Column positions follow the SELECT in ReadFromBd. Columns 0, 2 and 3 are parsed or
            // cast strictly, so a non-integer Event or a NULL TimeVal or GUID throws and ends the
            // current poll in the worker's catch.
            int id = Int32.Parse(db.GetValue(0).ToString());
            String remark = db.GetValue(1).ToString();
            DateTime dateTiem = (DateTime) db.GetValue(2);
            Guid guid = (Guid) db.GetValue(3);
            int zone = FromBDToInt(db.GetValue(4).ToString());
            int idComp = FromBDToInt(db.GetValue(5).ToString());
            int par1 = FromBDToInt(db.GetValue(6).ToString());
            int par2 = FromBDToInt(db.GetValue(7).ToString());
            int par3 = FromBDToInt(db.GetValue(8).ToString());
            int par4 = FromBDToInt(db.GetValue(9).ToString());
            int DoorIndex = FromBDToInt(db.GetValue(10).ToString());
            int RazdIndex = FromBDToInt(db.GetValue(11).ToString());
            int HozOrgan = FromBDToInt(db.GetValue(12).ToString());
            int HozGuest = FromBDToInt(db.GetValue(13).ToString());
            int Mode = FromBDToInt(db.GetValue(14).ToString());
            int ReaderIndex = FromBDToInt(db.GetValue(15).ToString());
            // Constructor arguments go id, zone, idComp, par1 to par4, then the rest, not in
            // column order; EventTime is converted to UTC while the set below keeps the local
            // database time used for pruning.
            var newOrionEvent = new OrionRecognizedEvent(id, zone, idComp, par1, par2, par3, par4, DoorIndex, RazdIndex, HozOrgan, HozGuest, Mode, ReaderIndex)
            {
                Comment = remark,
                EventTime = dateTiem.ToUniversalTime()
            };
            // Recorded before raising, so the same GUID is skipped later in this result set and in
            // later polls; the ContainsKey check in ReadFromBd keeps Add from meeting a duplicate.
            _orionEvents.Events.Add(guid, dateTiem);
            GenerateEvent(newOrionEvent, false);
        }
        
        private void ReadFromBd(SqlConnection conn)
        {
            SqlCommand cmd = new SqlCommand ("SELECT Event, Remark, TimeVal, GUID, ZoneIndex, IDComp, Par1, Par2, Par3, Par4, " +
                                             "DoorIndex, RazdIndex, HozOrgan, HozGuest, Mode, ReaderIndex FROM dbo.pLogData WHERE TimeVal > @TimeValue ORDER BY TimeVal", conn);
            
            // Local time is used because TimeVal is compared with DateTime.Now; at 12:00, for
            // example, the query returns rows after 11:55.
            var currentTimeLocal = DateTime.Now;
            var seekTimeLocal = currentTimeLocal.AddMinutes(-5);

            SqlParameter parameter = new SqlParameter("@TimeValue", System.Data.SqlDbType.DateTime)
            {
                Value = seekTimeLocal
            };
            cmd.Parameters.Add(parameter);
            using (var reader = cmd.ExecuteReader())
            {
                // With an empty result neither the save nor the pruning runs.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var guid = (Guid)reader.GetValue(3);
                            
                        if (!_orionEvents.Events.ContainsKey(guid))
                            GenerateOrionEvent(reader);
                    }
                    
                    // Saved before pruning, so the file still holds the entries removed below
                    // until the next save.
                    SaveOldEventsToFile();
                    
                    // ToList snapshots the pairs so entries can be removed from the dictionary
                    // during the ForEach.
                    _orionEvents.Events.ToList()
                                       .Where(pair => ( currentTimeLocal - pair.Value ).Minutes > 10)
                                       .ToList()
                                       .ForEach(pair => { _orionEvents.Events.Remove(pair.Key); });
                }
            } 
        }
        
        private void GenerateOrionEvents(object data)
        {
            try
            {
                OrionSettings ConfigSettings = new OrionSettings();
                // PluginSettings is taken as a nullable value here, so a thread argument of any
                // other type yields default settings with no channel-specific part.
                var settings = data as PluginSettings? ?? default(PluginSettings);
                if (settings.channelSpecificSettings != null)
                    ConfigSettings = settings.channelSpecificSettings as OrionSettings ?? new OrionSettings();

                // Reloads the set Initialize already loaded, so the worker starts from the file's
                // contents.
                GetOldEventsFromFile();

                // SQL Server login credentials come straight from the saved settings; the string
                // is built once and reused for every reconnect.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = ConfigSettings.Server;
                builder.InitialCatalog = ConfigSettings.DataBase;
                builder.UserID = ConfigSettings.User;
                builder.Password = ConfigSettings.Password;
                
                while (!_terminated)
                {
                    // Each outer pass creates a fresh SqlConnection, which the inner loop reuses
                    // for polling.
                    using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
                    {
                        CynobexLogMgr.LogInfo($"Подключение к Бд Орион login: {ConfigSettings.Server}, bd: {ConfigSettings.DataBase}, user: {ConfigSettings.User}");

                        // Each inner pass opens, reads once and closes, then waits 5 s; a failed
                        // open or read is logged and adds a 15 s wait before the 5 s one, so an
                        // unreachable server is retried about every 20 s.
                        while (conn.State != System.Data.ConnectionState.Connecting)
                        {
                            try
                            {
                                conn.Open();
                                ReadFromBd(conn);

                            }
                            catch (Exception e)
                            {
                                CynobexLogMgr.LogError("Не удалось подключиться к базе данных " + e);
                                Thread.Sleep(15000);
                            }
                            finally
                            {
                                conn.Close();
                                Thread.Sleep(5000);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only by failures outside the per-poll try, such as building the
                // connection string; the worker then ends.
                CynobexLogMgr.LogError("Ошибка при настройке Ориона " + e);
            }
        }
        
        public override void Dispose()
        {
            // The flag is set before Abort, so the loop condition is already false; Abort
            // interrupts the worker even inside Thread.Sleep.
            _terminated = true;
            _workThread.Abort();
        }
    }
}
