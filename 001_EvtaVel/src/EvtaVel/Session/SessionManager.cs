/*
 * Listens on a named shared buffer for pool commands and manages decoding sessions by id. A
 * background thread reads packets, each a 4-byte command followed by a 16-byte session id. Each
 * packet either creates and runs a session, disposes and forgets one, or shuts the application
 * down. The session map is filled and trimmed by that thread's callback and emptied by Stop after
 * the listener has been stopped. Start and Stop can be called repeatedly; Dispose simply calls
 * Stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using ElvoVan.Common;
using EvtaVel.CrossProcessSync;

namespace EvtaVel.Session
{
    internal class SessionManager : IDisposable
    {
        /// <summary>
        /// Values are read straight from the packet's first four bytes, so the declaration order
        /// defines the wire codes 0, 1 and 2.
        /// </summary>
        enum WellaDextInvokeCommand : int
        {
            AddSession,
            RemoveSession,
            CloseProcess,
        }

        /// <summary>
        /// Identifies the command buffer to open, whose name is built from this id.
        /// </summary>
        private Guid _poolId;

        /// <summary>
        /// Owns every session it holds; a session is disposed when removed by command or by Stop.
        /// </summary>
        private readonly Dictionary<Guid, SessionBase> _sessionsMap = new Dictionary<Guid, SessionBase>();

        private Thread _listenThread;

        private readonly IMcLogger _logger;

        /// <summary>
        /// Opens nothing; listening begins only with Start.
        /// </summary>
        public SessionManager(Guid poolId)
        {
            _poolId = poolId;
            CynobexLogMgr.CreateLogger("Sessions");
            _logger = CynobexLogMgr.GetLogger("Sessions");
        }

        /// <summary>
        /// Reads a little-endian Int32 command and the next 16 bytes as the Guid. A packet too
        /// short throws EndOfStreamException, or an ArgumentException from the Guid constructor,
        /// and the listener's per-command handler logs it. A command value outside the enum is not
        /// rejected here; the switch ignores it.
        /// </summary>
        private static void GetCommand(byte[] packet, out WellaDextInvokeCommand command, out Guid sessionId)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(packet));
            command = (WellaDextInvokeCommand) br.ReadInt32();
            sessionId = new Guid(br.ReadBytes(16));
        }

        /// <summary>
        /// Listener thread body: opens the command buffer, then handles one command per read until
        /// CloseProcess arrives or the thread is stopped.
        /// </summary>
        private void ListenFunc()
        {
            SharedBuffer<byte[]> commands = null;
            try
            {
                // Capacity of 1024 bytes; each command packet uses 20.
                commands = new SharedBuffer<byte[]>("McInvokePool_" + _poolId.ToString("N"),
                                                    SharedBufferDirection.Reading,
                                                    1024);
                bool terminated = false;
                while (!terminated)
                {
                    try
                    {
                        // The callback runs for each packet; commandBytes is parsed as the whole
                        // packet, and the byte count passed alongside is not used.
                        commands.ReadAndProcessBytes(-1, (commandBytes, readen) =>
                                                             {
                                                                 WellaDextInvokeCommand command;
                                                                 Guid sessionId;
                                                                 GetCommand(commandBytes, out command, out sessionId);

                                                                 switch (command)
                                                                 {
                                                                     case WellaDextInvokeCommand.AddSession :
                                                                         {
                                                                             // Dictionary.Add throws for an id already present,
                                                                             // so a duplicate AddSession is logged and the new
                                                                             // session is never run.
                                                                             DominationSession session = new DominationSession(sessionId);
                                                                             _sessionsMap.Add(sessionId, session);
                                                                             _logger.LogInfo($"Запуск сессии {sessionId}");
                                                                             // If Run throws, the session stays in the map, so a
                                                                             // later RemoveSession or Stop still disposes what it
                                                                             // opened.
                                                                             session.Run();
                                                                             break;
                                                                         }
                                                                     case WellaDextInvokeCommand.RemoveSession:
                                                                         {
                                                                             SessionBase session;
                                                                             // Unknown ids are ignored. The entry is removed
                                                                             // before disposal, so the map never holds a disposed
                                                                             // session.
                                                                             if (_sessionsMap.TryGetValue(sessionId, out session))
                                                                             {
                                                                                 _sessionsMap.Remove(sessionId);
                                                                                 _logger.LogInfo($"Остановка сессии {sessionId}");
                                                                                 session.Dispose();
                                                                             }
                                                                             break;
                                                                         }
                                                                     case WellaDextInvokeCommand.CloseProcess:
                                                                         {
                                                                             // Ends the loop after this callback returns; the
                                                                             // command buffer is then released in finally.
                                                                             terminated = true;
                                                                             // Shutdown is requested through
                                                                             // GardalorCommon.BeginInvokeIfRequired with exit
                                                                             // code 0.
                                                                             GardalorCommon.BeginInvokeIfRequired(() =>
                                                                                Application.Current.Shutdown(0));
                                                                             break;
                                                                         }
                                                                 }
                                                             });
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Failures of a single read or command, including bad packets, are logged
                        // and listening continues. An abort caught above is re-raised by the
                        // runtime and reaches the outer handlers.
                        CynobexLogMgr.LogException(ex, "1657050C-D281-4707-B4DB-6443FA9E09E9");
                    }
                }
            }
            catch (WaitHandleCannotBeOpenedException ex)
            {
                // Only the buffer creation lies outside the inner handler, so this covers a
                // command buffer that cannot be opened; the application then shuts down with exit
                // code -1.
                CynobexLogMgr.LogException(ex, "D534571F-B44E-45AA-A14A-B08BB5B16238");
                GardalorCommon.BeginInvokeIfRequired(() => Application.Current.Shutdown(-1));
            }
            catch (ThreadInterruptedException)
            {
                return;
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception e)
            {
                CynobexLogMgr.LogException(e, "23FDC30F-DEF1-49EA-B8A8-7AC6926B77F2");
            }
            finally
            {
                // Null when the buffer could not be created, leaving nothing to release.
                if (commands != null)
                {
                    commands.Dispose();
                }
            }
        }

        /// <summary>
        /// Does nothing while a listener thread is recorded; Stop clears it, after which Start
        /// creates a new one.
        /// </summary>
        public void Start()
        {
            if (_listenThread != null)
            {
                return;
            }


            _listenThread = new Thread(ListenFunc, GardalorCommon.ThreadStackSize) { IsBackground = true };
            _listenThread.Start();
        }

        /// <summary>
        /// Stops the listener before disposing sessions, then empties the map so a later Start
        /// begins with no sessions.
        /// </summary>
        public void Stop()
        {
            if (_listenThread != null)
            {
                GardalorCommon.SleepInterruptAndAbort(_listenThread);
                _listenThread = null;
            }

            foreach (var session in _sessionsMap.Values)
            {
                session.Dispose();
            }
            _sessionsMap.Clear();
        }

        public void Dispose()
        {
            Stop();
            GC.SuppressFinalize(this);
        }
    }
}
