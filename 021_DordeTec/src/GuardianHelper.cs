/*
 * Reports startup to the managed-process supervisor through ManagedProcess. In NVR mode it also
 * starts a background thread. Every 1500 ms that thread looks for child processes with the
 * guardian name. When none are found, it stops and asks AppTerminator to end the app with code 0
 * on the UI thread. Start does nothing while a debugger is attached.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Gardalor;
using Gardalor.GUI;
using Gardalor.Util;
using ManagedProcessService;

namespace DordeTec
{
	/// <summary>
	/// Помощник при работе с guardian процессом
	/// </summary>
	public class GuardianHelper
	{
		private Thread _nvrGuardianHeartbeatTread;
		/// <summary>
		/// Volatile because Start sets it and the heartbeat thread reads and clears it on a
		/// different thread.
		/// </summary>
		private volatile bool _nvrCheackGuardianHeartbeat = true;
		private readonly bool _isNvr;
		private readonly NvrHelper _nvrHelper;
		private readonly AppTerminator _appTerminator;
		private readonly IManagedProcessService _managedProcessService;


		public GuardianHelper(NvrHelper nvrHelper, AppTerminator appTerminator, IManagedProcessService managedProcessService)
		{
			_nvrHelper = nvrHelper;
			// The mode is read once here, so a later change to IsNvrMode on the helper does not
			// affect Start.
			_isNvr = nvrHelper.IsNvrMode;
			_appTerminator = appTerminator;
			_managedProcessService = managedProcessService;
		}
		
		/// <summary>
		/// Запускает контроллер процесса.
		/// </summary>
		public void Start()
		{
			if (Debugger.IsAttached)
			{
				return;
			}

			try
			{
				if (_isNvr)
				{
					// In NVR mode readiness is reported with FpNvrReady; other modes report
					// FpInitializeSuccess instead.
					ManagedProcess.FpNvrReady();
					
					_nvrCheackGuardianHeartbeat = true;

					_nvrGuardianHeartbeatTread = ThreadUtils.CreateThread(NvrGuardianHeartBeat, "Nvr Guardian Heartbeat Thread");
					_nvrGuardianHeartbeatTread.Start();
				}
				else
				{
					ManagedProcess.FpInitializeSuccess();
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged, so the caller continues even if the heartbeat thread
				// never started.
				Logger.Static.LogException(ex, "start guardian process");
			}
		}

		private void NvrGuardianHeartBeat()
		{
			try
			{
				while (_nvrCheackGuardianHeartbeat)
				{
					Process[] processes = null;
					try
					{
						processes = _managedProcessService.GetChildProcesses(new CheckerByName(ParameterNames.NvrGuardianProcessName));
						// A null or empty result is the stop condition; an exception from the
						// lookup is logged and the loop keeps polling.
						if (processes == null || processes.Length == 0)
						{
							_nvrCheackGuardianHeartbeat = false;
							Logger.Static.LogInfo(string.Format("Сняли флаг контроля _nvrCheackGuardianHeartbeat = {0} ", _nvrCheackGuardianHeartbeat));

							GUIcommon.InvokeIfRequired(() => _appTerminator.TryTerminate(0, "nvr firmware update"));
						}
					}
					catch (Exception ex)
					{
						Logger.Static.LogException(ex, "wdklwqkdlwqkdkdlwqkdlkdl");
					}
					finally
					{
						// Each poll's Process objects are disposed in every case, even after an
						// exception, so process handles do not build up over many 1500 ms cycles.
						if (processes != null)
						{
							foreach (var managedProcess in processes)
							{
								try
								{
									if (managedProcess != null)
									{
										managedProcess.Dispose();
									}
								}
								catch (Exception ex)
								{
									Logger.Static.LogException(ex, "ekdfjkeweofjkwefnweifheuif");
								}
							}
						}
					}

					if (!_nvrCheackGuardianHeartbeat)
					{
						break;
					}
					Thread.Sleep(1500);
				}
			}
			catch (Exception ex)
			{
				Logger.Static.LogException(ex, "nwdnewkldnlwek");
			}
		}
	}
}
