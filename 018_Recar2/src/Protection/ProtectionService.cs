/*
 * Enforces licensing through a protection dongle. Initialize can take a named single-instance
 * mutex, then CheckGuardant looks for a dongle in a fixed order: licensed, old (no public key),
 * developer and, when an activation controller exists, trial. If nothing is found and a controller
 * exists, a trial is activated and detection runs once more. The dongle type picks how
 * LicenseConstraints are built: from signed license files checked with the dongle's public key,
 * from dongle fields, as developer constraints, or from the controller's license. The limit
 * properties read LicenseConstraints, so they need a successful Initialize. Dispose stops the
 * checker thread, logs out the dongle on a helper thread and closes the mutex.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Dalledor.AppUtility;
using Dalledor.Diagnostics;
using Dalledor.Diagnostics.Logs;
using Dalledor.Framework;
using Dalledor.Localization;
using Dalledor.Verify;
using Recar2.Core;
using Recar2.Models;

namespace Recar2.Protection
{
	internal sealed class ProtectionService : IDisposable, IProtectionService
	{
		#region Nested Types

		/// <summary>
		/// Set by DetectGuardantType. It selects the EncodeLicense branch, and in VerifySignature
		/// the Devel and NoLicense kinds allow every signature.
		/// </summary>
		private enum GuardantType
		{
			Devel,
			NoLicense,
			License,
			Trial,
		}

		#endregion

		#region Constants

		/// <summary>
		/// Compared with GuardantException.ErrorCode in ActivateTrial so that failure becomes
		/// ActivationExpired.
		/// </summary>
		private const uint GrdSP_TrialReactivationExpired = 134;
		/// <summary>
		/// Mask passed to Directory.GetFiles in the license location; ProcessDongleWithLicence
		/// tries every match.
		/// </summary>
		private const string LicenseFileMask = "recar*.lic";
		/// <summary>
		/// Program number in the search filter for licensed and old dongles; DevNumber is used for
		/// the developer dongle search.
		/// </summary>
		private const int ProgramNumber = 2;
		private const int DevNumber = 255;
		/// <summary>
		/// Named mutex created by CreateInstanceMutex; a second process that finds it existing
		/// fails with AnotherInstanceIsRunning.
		/// </summary>
		private const string MutexName = @"RECAR2_2F13B318-3562-4BCF-A357-F85A36170F70";
		/// <summary>
		/// ValidAllowDate rejects an assembly whose commit date is more than this many months after
		/// BeginAllowedDate.
		/// </summary>
		private const int AllowUpdatedPeriodInMonth = 13;

		#endregion

		#region Static fields

		/// <summary>
		/// Firmware at or below this version reads the public key from raw memory and gets the
		/// owner-based overrides in ForCustomers.
		/// </summary>
		private static readonly Version LegacyDongleFirmwareVersion = new Version(1, 0, 0, 0);
		private static readonly ILog Log = LogManager.GetCurrentClassLog();

		#endregion

		#region Fields

		private readonly IProtectionActivateController _protectionActivateController;

		private readonly ProgramKind _programKind;
		private readonly bool _allowRemoteDongles;

		/// <summary>
		/// Assigned only at the end of a successful CheckGuardant, so it stays null after a failed
		/// Initialize and after Dispose.
		/// </summary>
		private Dalledor.AppUtility.GuardantProtection _gp;
		private Mutex _mutexOnceInstance;
		private IDecoder _decoder;

		private DongleCheckerThread _dongleCheckerThread;
		private readonly string _licenseFileLocation;

		private GuardantType _guardantType;

		#endregion

		#region Events

		public event EventHandler DonglePulled;
		public event EventHandler DongleInserted;

		#endregion

		#region Properties

		internal LicenseConstraints LicenseConstraints { get; private set; }

		public bool IsInitialized { get; private set; }

		public bool IsDisposed { get; private set; }

		public uint? DongleId
		{
			// Null before a dongle is accepted and after Dispose.
			get { return _gp?.ActiveDongle.Id; }
		}

		public int ImageProcessMinDuration
		{
			get { return LicenseConstraints.ImageProcessMinDuration; }
		}

		public TimeSpan TimeInterval
		{
			get { return LicenseConstraints.TimeInterval; }
		}

		public int ImageCountLimit
		{
			get { return LicenseConstraints.ImageCountLimit; }
		}

		/// <summary>
		/// Доступное время в тестовом режиме
		/// </summary>
		public TimeSpan TrialTimeLimit
		{
			get
			{
				// Throws through State.IsFalse instead of a null reference when no dongle is held.
				State.IsFalse(_gp == null, "Guardant is not initialized.");
				return _gp.GetTimeLimit(0);
			}
		}

		/// <summary>
		/// Оставшееся доступное время
		/// </summary>
		public TimeSpan LicenseLeftTime
		{
			get
			{
				// Дата окончания действия лицензии
				var endAllowedDate = LicenseConstraints.EndAllowedDate;

				// Если её нет (дата минимальная), то считаем бессрочной -возвращаем максимальный таймспан
				if (endAllowedDate == DateTime.MinValue) return TimeSpan.MaxValue;

				// Подсчитываем оставшееся время
				var now = DateTime.Now;
                // For example, an end date 36 hours away gives 1.5 days; a past end date gives a
                // negative span, clamped to zero below.
                var leftTime = endAllowedDate - now;

				// Отрицательное время быть не может - в таком случае - 0
				return leftTime >= TimeSpan.Zero ? leftTime : TimeSpan.Zero;
			}
		}

        /// <summary>
        /// Год техподдержки
        /// </summary>
        public DateTime SupportTechLimitDate
        {
            get
            {
                // DateTime.MinValue means no begin date and passes through unchanged; otherwise
                // support ends one year after the begin date.
                var dateTime = LicenseConstraints.BeginAllowedDate;
                if (dateTime == DateTime.MinValue) return DateTime.MinValue;
				return dateTime.AddYears(1);
            }
        }

        public int ClientLimit
		{
			get { return LicenseConstraints.ClientLimit; }
		}

		public int IODeviceCountLimit
		{
			get
			{
				return LicenseConstraints.IODeviceCountLimit;
			}
		}

		public int LEDPanelsCountLimit
		{
			get
			{
				return LicenseConstraints.LedPanelsCountLimit;
			}
		}

		public bool IsDemoVersion
		{
			get { return LicenseConstraints.IsDemoVersion; }
		}

		public double? FpsLimit
		{
			get
			{
				// Null means no frame-rate cap; the stored FpsLimit is ignored while the cap is
				// disabled.
				if (LicenseConstraints.IsFpsLimitEnabled)
					return LicenseConstraints.FpsLimit;
				return null;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Detects the dongle, builds and checks its constraints, and only then stores the dongle
		/// in _gp. On ProtectionException the local dongle is disposed, a one-second 300 Hz beep
		/// sounds, and the exception is rethrown.
		/// </summary>
		private LicenseConstraints CheckGuardant(ProgramKind programKind, bool allowRemoteKeys)
		{
			Dalledor.AppUtility.GuardantProtection localGp = null;
			try
			{
				try
				{
					_guardantType = DetectGuardantType(programKind, allowRemoteKeys, out localGp);
				}
				catch (ProtectionException e)
				{
					// Only a not-detected error with an activation controller leads to trial
					// activation; every other protection error is rethrown unchanged.
					if (e.ErrorCode == ProtectionErrorCode.GuardantNotDetected && _protectionActivateController != null)
					{
						ActivateTrial(_protectionActivateController);
						// A second failure here is not caught, so the caller gets
						// GuardantNotDetected.
						_guardantType = DetectGuardantType(programKind, allowRemoteKeys, out localGp);
					}
					else
					{
						throw;
					}
				}

				var licenseConstraints = EncodeLicense(localGp, _guardantType);
				// AppKind None accepts any program kind; any other value must equal the requested
				// kind.
				if ((licenseConstraints.AppKind != ProgramKind.None) && (licenseConstraints.AppKind != programKind))
				{
					throw new ProtectionException(ProtectionErrorCode.LicenseNotValided, localGp.ActiveDongle.Id, _licenseFileLocation);
				}

				if (localGp.DongleInformation.FirmwareVersion <= LegacyDongleFirmwareVersion)
				{
					ForCustomers(GetOwner());
				}

				// A client gets zero processing channels whatever the license grants.
				if (_programKind == ProgramKind.Client)
				{
					//Для клиента число просесоров равно 0.
					licenseConstraints.VideoProcessChannelMaxCount = 0;
					licenseConstraints.ImageProcessChannelMaxCount = 0;
				}

				Log.Info(string.Format("License constraints: {0}.", licenseConstraints));

				// The decoder is built and the dongle's connect and disconnect events are
				// forwarded only after every check has passed, so a failed check leaves no
				// subscription behind.
				_decoder = new GuardantDecoder(localGp, true);
				localGp.DongleConnected += OnDongleInserted;
				localGp.DongleDisconnected += OnDongleRemoved;
				_gp = localGp;
				return licenseConstraints;
			}
			catch (ProtectionException)
			{
				// ReSharper disable once UseNullPropagation
				if (localGp != null)
					localGp.Dispose();
				Console.Beep(300, 1000);
				throw;
			}
		}

		/// <summary>
		/// Asks the controller for activation data. A false result aborts with a silent
		/// GuardantNotDetected; a true result with a blank serial skips activation, and detection
		/// is simply retried.
		/// </summary>
		private static void ActivateTrial(IProtectionActivateController activateController)
		{
			String proxyName = null, proxyPassword = null;
			string serialNumber;

			if (activateController.Activation(out serialNumber, ref proxyName, ref proxyPassword))
			{
				if(!string.IsNullOrWhiteSpace(serialNumber)) //Устройством для активации может быть не только Дункл. Можно указать Лиценза в файл falseguardant. Тогда Номер зарегиестрированного устройства будет пустой.
				{
					ActivateTrial(serialNumber, activateController.Grdvd, proxyName, proxyPassword);
					Log.Info("Activated trial version.");
				}
			}
			else
			{
				throw new ProtectionException(ProtectionErrorCode.GuardantNotDetected) { IsSilent = true };
			}
		}

		/// <summary>
		/// Activate takes a file path, so the stream is copied to a new temp file. The finally
		/// block deletes that file whether activation succeeds or fails.
		/// </summary>
		private static void ActivateTrial(string serialNumber, Stream grdvdStream, string proxyName = null, string proxyPassword = null)
		{
			Argument.IsNotNull(grdvdStream, "grdvdStream");

			var tempFilename = Path.GetTempFileName();
			try
			{
				using (var fileStream = new FileStream(tempFilename, FileMode.Append))
				{
					grdvdStream.CopyTo(fileStream);
				}

				Guardant.GuardantSp.Activate(tempFilename, serialNumber, proxyName, proxyPassword);
			}
			catch (GuardantException exception) when (exception.ErrorCode == GrdSP_TrialReactivationExpired)
			{
				throw new ProtectionException(ProtectionErrorCode.ActivationExpired, exception);
			}
			finally
			{
				File.Delete(tempFilename);
			}
		}

		/// <summary>
		/// Searches for a dongle with the given program number and version, adding network dongles
		/// when allowRemoteKeys is set. Returns null, and disposes the search object, when no
		/// dongle is active.
		/// </summary>
		private static Dalledor.AppUtility.GuardantProtection TryGetGuardantProtection(byte programNumber, byte programVersion, bool allowRemoteKeys)
		{
			var grdOperation = new Dalledor.AppUtility.GuardantProtection(new DongleSearchFilter
			{
				ProgramNumber = programNumber,
				Scope = allowRemoteKeys ? GuardantSearchScope.KeySdkandNet : GuardantSearchScope.KeySdk,
				ProgramVersion = programVersion
			});

			if (grdOperation.ActiveDongle != null)
			{
				return grdOperation;
			}

			grdOperation.Dispose();
			return null;
		}

		private static void LoginGuardant(Dalledor.AppUtility.GuardantProtection protection, ProgramKind programKind)
		{
			// A dongle with no network resource, or a None kind, logs in with uint.MaxValue;
			// otherwise the numeric ProgramKind is the login value.
			if ((protection.ActiveDongle.RealNetResource <= 0) || (programKind == ProgramKind.None))
			{
				protection.Login(uint.MaxValue);
			}
			else
			{
				protection.Login((uint)programKind);
			}
		}

		/// <summary>
		/// Tries each kind in priority order and returns the first dongle kept. The same program
		/// number serves both licensed and old dongles; the public key decides which.
		/// ProtectionException from the trial probe (an expired trial) propagates, and the
		/// GuardantContext scope is disposed before the final throw.
		/// </summary>
		private GuardantType DetectGuardantType(ProgramKind programKind, bool allowRemoteKeys, out Dalledor.AppUtility.GuardantProtection gp)
		{
			using (new GuardantContext(allowRemoteKeys ? GuardantSearchScope.KeySdkandNet : GuardantSearchScope.KeySdk))
			{
				gp = TryFoundLicenseGuardant(programKind, allowRemoteKeys);
				if (gp != null)
				{
					return GuardantType.License;
				}

				gp = TryFoundOldGuardant(programKind, allowRemoteKeys);
				if (gp != null)
				{
					return GuardantType.NoLicense;
				}

				gp = TryFoundDevelGuardant(programKind, allowRemoteKeys);
				if (gp != null)
				{
					return GuardantType.Devel;
				}

				if (_protectionActivateController != null)
				{
					gp = TryFoundTrialGuardant(programKind, allowRemoteKeys, _protectionActivateController);
					if (gp != null)
					{
						return GuardantType.Trial;
					}
				}
			}

			throw new ProtectionException(ProtectionErrorCode.GuardantNotDetected);
		}

		/// <summary>
		/// Keeps the dongle only if it holds a public key. A dongle without a key, or any
		/// non-critical error (logged), gives null and disposes the dongle.
		/// </summary>
		private static Dalledor.AppUtility.GuardantProtection TryFoundLicenseGuardant(ProgramKind programKind, bool allowRemoteKeys)
		{
			Dalledor.AppUtility.GuardantProtection grdOperation = null;
			try
			{
				grdOperation = TryGetGuardantProtection(ProgramNumber, 0, allowRemoteKeys);
				if (grdOperation != null)
				{
					LoginGuardant(grdOperation, programKind);
					var publicKey = GetPublicKeyFromGuardant(grdOperation);
					if (publicKey != null)
					{
						Log.Info(string.Format("Guardant detected: {0}.", grdOperation.ToText()));
					}
					else
					{
						grdOperation.Dispose();
						grdOperation = null;
					}
				}
			}
			catch (Exception ex) when (!ex.IsCritical())
			{
				Log.Error("Guardant login fail.", ex);
				grdOperation?.Dispose();
				grdOperation = null;
			}
			return grdOperation;
		}

		/// <summary>
		/// The mirror of TryFoundLicenseGuardant: it keeps the dongle only when it has no public
		/// key, and only logs a warning.
		/// </summary>
		private static Dalledor.AppUtility.GuardantProtection TryFoundOldGuardant(ProgramKind programKind, bool allowRemoteKeys)
		{
			Dalledor.AppUtility.GuardantProtection grdOperation = null;
			try
			{
				grdOperation = TryGetGuardantProtection(ProgramNumber, 0, allowRemoteKeys);
				if (grdOperation != null)
				{
					LoginGuardant(grdOperation, programKind);
					var publicKey = GetPublicKeyFromGuardant(grdOperation);
					if (publicKey == null)
					{
						var guardantKind = (ProgramKind)grdOperation.ActiveDongle.BitMask;
						Log.Warn(string.Format("Guardant old detected: {0}, kind : {1}. Not supported license.",
							grdOperation.ToText(), guardantKind));
					}
					else
					{
						grdOperation.Dispose();
						grdOperation = null;
					}
				}
			}
			catch (Exception ex) when (!ex.IsCritical())
			{
				Log.Error("Guardant login fail.", ex);
				grdOperation?.Dispose();
				grdOperation = null;
			}
			return grdOperation;
		}

		/// <summary>
		/// Uses the controller's product number and version. If the test decryption fails or the
		/// time limit is zero, it throws TrialExpired, which passes through because
		/// ProtectionException is rethrown. Other non-critical errors are logged and give null.
		/// </summary>
		private Dalledor.AppUtility.GuardantProtection TryFoundTrialGuardant(ProgramKind programKind, bool allowRemoteKeys,
			IProtectionActivateController activateController)
		{
			Argument.IsNotNull(activateController, "activateController");

			Dalledor.AppUtility.GuardantProtection grdOperation = null;
			try
			{
				grdOperation = TryGetGuardantProtection(activateController.ProductNumber, activateController.ProductVersion, allowRemoteKeys);
				if (grdOperation != null)
				{
					LoginGuardant(grdOperation, programKind);

					var dongleInfo = grdOperation.ActiveDongle;
					var isAlgorithmValid = IsValidateAlgorithmTrialPeriod(grdOperation);
                    var limit = grdOperation.GetTimeLimit(0);
					if (!isAlgorithmValid || limit == TimeSpan.Zero)
					{
						throw new ProtectionException(ProtectionErrorCode.TrialExpired);
					}

					// The current time stands in when the first activation date cannot be read;
					// the value is used only in the log line.
					var firstDate = DateTime.Now;
					try
					{
						firstDate = Guardant.GuardantSp.GetFirstActivationDate(dongleInfo.Id);
					}
					catch (GuardantException ex)
					{
						Log.Warn("Found hardware dongle for trial.", ex);
					}

					Log.Info(
						string.Format("Detected soft dongle for trial version. Expired period: {0}. Activation date: {1}. Id: {2:X}.",
							limit, firstDate, grdOperation.ActiveDongle.Id));

					// Passes the remaining trial time to the controller.
					activateController.Expired(limit);
				}
			}
			catch (ProtectionException)
			{
				if (grdOperation != null)
				{
					grdOperation.Dispose();
				}
				throw;
			}
			catch (Exception ex) when (!ex.IsCritical())
			{
				Log.Error("Trial soft Guardant error.", ex);
				// ReSharper disable once UseNullPropagation
				if (grdOperation != null)
				{
					grdOperation.Dispose();
				}
				grdOperation = null;
			}
			return grdOperation;
		}

		/// <summary>
		/// Searches with DevNumber and does no public-key check; any non-critical failure silently
		/// gives null.
		/// </summary>
		private static Dalledor.AppUtility.GuardantProtection TryFoundDevelGuardant(ProgramKind programKind, bool allowRemoteKeys)
		{
			Dalledor.AppUtility.GuardantProtection grdOperation = null;
			try
			{
				grdOperation = TryGetGuardantProtection(DevNumber, 0, allowRemoteKeys);
				if (grdOperation != null)
				{
					LoginGuardant(grdOperation, programKind);
					var guardantKind = (ProgramKind)grdOperation.ActiveDongle.BitMask;
					Log.Warn(string.Format("Detected dongle of developer ({0}, kind: {1}).", grdOperation.ToText(), guardantKind));
				}
			}
			catch (Exception ex) when (!ex.IsCritical())
			{
				grdOperation?.Dispose();
				grdOperation = null;
			}
			return grdOperation;
		}

		/// <summary>
		/// Runs a test decryption whose output is discarded; only success matters. Up to 5 attempts
		/// with a one-second sleep after each GuardantException, so a broken dongle costs about 5
		/// seconds before false. Other exception types propagate.
		/// </summary>
		private static bool IsValidateAlgorithmTrialPeriod(Dalledor.AppUtility.GuardantProtection gp)
		{
			const int retryCount = 5;
			var failCount = retryCount;
			while (failCount > 0)
			{
				try
				{
					gp.Decrypt(new byte[16], null);
					return true;
				}
				catch (GuardantException ex)
				{
					--failCount;
					Log.Warn(string.Format("Guardant algorithm is broken. Retries remaining: {0}.", failCount), ex);
					Thread.Sleep(1000);
				}
			}

			Log.Error("Guardant algorithm is broken.");
			return false;
		}

		private static string GetDefaultLicenseFileLocation()
		{
			return DirectoryNameGenerator.FromAssemblyLocation(typeof(ProtectionService).Assembly);
		}

		/// <summary>
		/// Returns every file in the directory matching LicenseFileMask; Directory.GetFiles throws
		/// if the directory does not exist.
		/// </summary>
		private static string[] GetLicenseFilenames(string directory, string serial)
		{
			return Directory.GetFiles(directory, LicenseFileMask);
		}

		/// <summary>
		/// Runs logout and dispose on a background thread and waits at most 2 seconds, so a hung
		/// dongle call cannot block Dispose for longer; after that the thread is aborted. A null
		/// argument does nothing.
		/// </summary>
		private static void DeinitGuardant(Dalledor.AppUtility.GuardantProtection gp)
		{
			if (gp == null)
			{
				return;
			}

			var th = new Thread(arg =>
			{
				var grdOperation = (Dalledor.AppUtility.GuardantProtection)arg;
				try
				{
					grdOperation.Logout();
					grdOperation.Dispose();
				}
				catch (Exception ex) when (!ex.IsCritical())
				{
					Log.Error("Guardant deinit failed.", ex);
				}
			})
			{
				Name = "Guardant deinit Thread",
				IsBackground = true
			};

			th.Start(gp);
			if (!th.Join(2000))
			{
				try
				{
					th.Abort();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Maps the dongle type to constraints. A trial without an activation controller falls out
		/// of the switch to GuardantNotDetected.
		/// </summary>
		private LicenseConstraints EncodeLicense(Dalledor.AppUtility.GuardantProtection gp, GuardantType guardantType)
		{
			State.IsFalse(gp == null, "Guardant is not initialized.");

			switch (guardantType)
			{
				case GuardantType.License:
                    return ProcessDongleWithLicence(gp);
				case GuardantType.NoLicense:
					return ProcessDongleWithoutLicense(gp, guardantType);
				case GuardantType.Devel:
					// Developer constraints take their application kind from the dongle bit mask.
					return new LicenseConstraints(true)
					{
						AppKind = (ProgramKind)gp.ActiveDongle.BitMask
					};
				case GuardantType.Trial:
				{
					if (_protectionActivateController != null)
					{
						var publicKey = GetPublicKeyFromGuardant(gp);

						// A trial dongle without a public key cannot verify the controller's
						// license, so the trial counts as broken.
						if (string.IsNullOrWhiteSpace(publicKey))
						{
							throw new ProtectionException(ProtectionErrorCode.TrialBroken);
						}

						string unsignedLicense;
						return LicenseHelper.GetLicenseConstraints(_protectionActivateController.License, publicKey, out unsignedLicense);
					}
				}
					break;
			}

			throw new ProtectionException(ProtectionErrorCode.GuardantNotDetected); ;
		}

		/// <summary>
		/// Reads every matching license file with the dongle's public key and keeps the one with
		/// the latest BeginAllowedDate. Files failing the signature check (CryptographicException)
		/// are skipped; other exceptions propagate. With no valid file it throws LicenseNotValided.
		/// </summary>
		private LicenseConstraints ProcessDongleWithLicence(Dalledor.AppUtility.GuardantProtection gp)
		{
			var licenseFilenames = GetLicenseFilenames(_licenseFileLocation, gp.ActiveDongle.Id.ToString("X"));
            if (!licenseFilenames.Any())
			{
				Log.Error(string.Format("License file was not found in {0}. File name is expected to be like '{1}'.", _licenseFileLocation,
					LicenseFileMask));
				throw new ProtectionException(ProtectionErrorCode.LicenseFileNotFound, gp.ActiveDongle.Id, _licenseFileLocation);
			}

			// Читаем публичный ключ карточки
			var publicKey = GetPublicKeyFromGuardant(gp);
			if (string.IsNullOrWhiteSpace(publicKey))
			{
				throw new ProtectionException(ProtectionErrorCode.GuardantHasNotPublicKey);
			}

			Tracing.Tracer?.Write(string.Format("Public key to decrypt license: {0}.", publicKey));

			LicenseConstraints licence = null;
			var selectedLicenseFile = null as string;
            
            foreach (var licenseFile in licenseFilenames)
            {
				Tracing.Tracer?.Write(string.Format("Try loading license: {0}.", licenseFile));
				try
				{
					string unsignedLns;
					var lc = LicenseHelper.GetLicenseConstraintsFromFile(licenseFile, publicKey, out unsignedLns);
					// With >=, equal begin dates go to the file enumerated later; for example,
					// begin dates earlier and later in either order select the later one.
					if (licence == null || lc.BeginAllowedDate >= licence.BeginAllowedDate)
					{
						licence = lc;
						selectedLicenseFile = licenseFile;

						Tracing.Tracer?.Write(string.Format("Selected license '{0}' as the newer.", selectedLicenseFile));
					}
				}
				catch(System.Security.Cryptography.CryptographicException e)
				{
					Tracing.Tracer?.Write(string.Format("License not valid: {0}.",  e.Message));
				}
            }

			if (selectedLicenseFile != null)
			{
				Log.Info(string.Format("License file found: '{0}'.", selectedLicenseFile));
			}

			return licence ?? throw new ProtectionException(ProtectionErrorCode.LicenseNotValided, (Exception)null, gp.ActiveDongle.Id, _licenseFileLocation);
		}

		/// <summary>
		/// Builds constraints from dongle fields alone. ProgramVersion up to 16 becomes the video
		/// processing channel count. Above 16, an SDK or developer dongle gets ProgramVersion minus
		/// 16 image channels (20 gives 4), and other dongles get neither.
		/// </summary>
		private static LicenseConstraints ProcessDongleWithoutLicense(Dalledor.AppUtility.GuardantProtection gp, GuardantType guardantType)
		{
			var licenseConstraints = new LicenseConstraints(false)
			{
				AppKind = (ProgramKind)gp.ActiveDongle.BitMask,
			};

			var softCount = Convert.ToInt32(gp.ActiveDongle.ProgramVersion);
			if (softCount <= 16)
			{
				licenseConstraints.VideoProcessChannelMaxCount = softCount;
			}
			else if ((licenseConstraints.AppKind == ProgramKind.SDK) || (guardantType == GuardantType.Devel))
			{
				licenseConstraints.ImageProcessChannelMaxCount = softCount - 16;
			}

			try
			{
				// Информация об организации-владельце в карточке - записывается в поле Owner. Владелец вида Name=Count, где Count - количество камер
				var owner = gp.DongleInformation.Owner;
				int videoViewCount;
				// Split takes the last part, so "Name=8" gives 8 and "A=B=3" gives 3; a
				// non-numeric tail leaves the count unchanged.
				if (owner.Contains("=") &&
					int.TryParse(owner.Split('=').Last(), out videoViewCount))
				{
					licenseConstraints.VideoViewChannelMaxCount = videoViewCount;
				}
			}
			catch (Exception ex) when (!ex.IsCritical())
			{
				// A failure while reading the owner resets video view channels to zero instead of
				// failing initialization.
				licenseConstraints.VideoViewChannelMaxCount = 0;
				Log.Error("Detecting VideoChannel count error in Guardant.", ex);
			}

			return licenseConstraints;
		}

		private void OnDongleRemoved(object sender, EventArgs args)
		{
			DonglePulled?.Invoke(this, EventArgs.Empty);
		}

		private void OnDongleInserted(object sender, EventArgs args)
		{
			DongleInserted?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Legacy firmware reads 176 bytes at offset 200 as ASCII and trims NUL padding; newer
		/// firmware reads protected string item 3. An empty or whitespace result gives null, which
		/// the callers treat as no key.
		/// </summary>
		private static string GetPublicKeyFromGuardant(Dalledor.AppUtility.GuardantProtection guardantProtection)
		{
			if (guardantProtection.DongleInformation.FirmwareVersion <= LegacyDongleFirmwareVersion)
			{
				var key = guardantProtection.ReadMemory(200, 176);
				var publicKey = System.Text.Encoding.ASCII.GetString(key).Trim('\0');
				if (!string.IsNullOrWhiteSpace(publicKey)) return publicKey;
			}
			else
			{
				var publicKey = guardantProtection.ReadProtectedString(3, System.Text.Encoding.ASCII);
				if (!string.IsNullOrWhiteSpace(publicKey)) return publicKey;
			}

			return null;
		}

		/// <summary>
		/// Overrides VideoProcessChannelMaxCount for three owner names, compared
		/// case-insensitively; any other owner leaves the value unchanged.
		/// </summary>
		private void ForCustomers(string owner)
		{

			if (string.Equals(owner, "Sample Partner A", StringComparison.InvariantCultureIgnoreCase))
			{
				LicenseConstraints.VideoProcessChannelMaxCount = 4;
			}
			else if (string.Equals(owner, "Sample Partner B", StringComparison.InvariantCultureIgnoreCase))
			{
				LicenseConstraints.VideoProcessChannelMaxCount = 6;
			}
			else if (string.Equals(owner, "Sample Partner C", StringComparison.InvariantCultureIgnoreCase))
			{
				LicenseConstraints.VideoProcessChannelMaxCount = 2;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Loads this assembly's localized strings once, before the type is first used.
		/// </summary>
		static ProtectionService()
		{
			Locales.LoadFromAssembly(typeof(ProtectionService).Assembly);
		}

		/// <summary>
		/// A null LicenseFileLocation falls back to a directory derived from the assembly location.
		/// Unless DelayInitialization is set, Initialize runs with the single-instance mutex, and
		/// any failure disposes the object before rethrowing.
		/// </summary>
		public ProtectionService(ProtectionServiceParameters parameters)
		{
			Argument.IsNotNull(parameters, "parameters");

			_programKind = parameters.ProgramKind;
			_protectionActivateController = parameters.ProtectionActivateController;
			_allowRemoteDongles = parameters.AllowRemoteDongles;
			_licenseFileLocation = parameters.LicenseFileLocation ?? GetDefaultLicenseFileLocation();

			if (!parameters.DelayInitialization)
			{
				try
				{
					Initialize();
				}
				catch
				{
					Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Leaves LicenseFileLocation null and DelayInitialization false, so it initializes at once
		/// using the default license directory.
		/// </summary>
		[Obsolete("Use ProtectionService(ProtectionServiceParameters)")]
		public ProtectionService(ProgramKind programKind, bool allowRemoteKeys = false, IProtectionActivateController protectionActivateController = null)
			: this(
				new ProtectionServiceParameters
				{
					ProgramKind = programKind,
					AllowRemoteDongles = allowRemoteKeys,
					ProtectionActivateController = protectionActivateController,
				})
		{
		}

		/// <summary>
		/// Returns at once on a second call. The checker thread is unhooked and stopped first so no
		/// dongle events fire during teardown; then the dongle is logged out and the mutex handle
		/// closed.
		/// </summary>
		public void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}

			IsDisposed = true;

			if (_dongleCheckerThread != null)
			{
				_dongleCheckerThread.DongleInserted -= OnDongleInserted;
				_dongleCheckerThread.DongleRemoved -= OnDongleRemoved;
				_dongleCheckerThread.Dispose();
				_dongleCheckerThread = null;
			}

			if (_gp != null)
			{
				DeinitGuardant(_gp);
				_gp = null;
			}

			// ReSharper disable once UseNullPropagation
			if (_mutexOnceInstance != null)
			{
				_mutexOnceInstance.Dispose();
			}
		}

		/// <summary>
		/// Throws if disposed or already initialized. On failure it releases the dongle and mutex
		/// and leaves IsInitialized false, so the call can be retried. Passing false skips the
		/// mutex, and GetVideoChannelsCount then refuses to run.
		/// </summary>
		public void Initialize(bool onlyOnceInstance = true)
		{
			State.IsNotDisposed(this, IsDisposed);
			State.IsFalse(IsInitialized, string.Format("{0} is already initialized.", nameof(ProtectionService)));

			try
			{
				if (onlyOnceInstance)
				{
					_mutexOnceInstance = CreateInstanceMutex();
				}

				LicenseConstraints = CheckGuardant(_programKind, _allowRemoteDongles);
			}
			catch
			{
				// ReSharper disable once UseNullPropagation
				if (_gp != null)
				{
					DeinitGuardant(_gp);
					_gp = null;
				}

				// ReSharper disable once UseNullPropagation
				if (_mutexOnceInstance != null)
				{
					_mutexOnceInstance.Dispose();
					_mutexOnceInstance = null;
				}

				throw;
			}

			IsInitialized = true;
		}

		public string GetOwner()
		{
			State.IsNotDisposed(this, IsDisposed);

			// Empty string when no dongle is held.
			return _gp?.DongleInformation.Owner ?? string.Empty;
		}

		public IDecoder GetDecoder()
		{
			State.IsNotDisposed(this, IsDisposed);
			State.IsTrue(IsInitialized, string.Format("{0} is not initialized.", nameof(ProtectionService)));

			return _decoder;
		}

		/// <summary>
		/// Clamps the request to the licensed maximum for that purpose: a request of 8 with a
		/// maximum of 4 gives 4, and a request of 2 gives 2. It needs the single-instance mutex to
		/// be held.
		/// </summary>
		public int GetVideoChannelsCount(ChannelIntend intend, int requestedCount)
		{
			Argument.IsNotNegative(requestedCount, "requestedCount");
			State.IsNotDisposed(this, IsDisposed);
			State.IsTrue(IsInitialized, string.Format("{0} is not initialized.", nameof(ProtectionService)));
			State.IsTrue(_mutexOnceInstance != null, "This method can not be called for the current object.");

			int channelMaxCount;
			switch (intend)
			{
				case ChannelIntend.VideoProcess:
					channelMaxCount = LicenseConstraints.VideoProcessChannelMaxCount;
					break;
				case ChannelIntend.VideoView:
					channelMaxCount = LicenseConstraints.VideoViewChannelMaxCount;
					break;
				case ChannelIntend.ImageProcess:
					channelMaxCount = LicenseConstraints.ImageProcessChannelMaxCount;
					break;
				default:
					throw new ArgumentException("Invalid value.", "intend");
			}

			return Math.Min(requestedCount, channelMaxCount);
		}

		/// <summary>
		/// DateTime.MinValue marks an open bound. Outside the begin/end range it throws
		/// LicenseDateExpired. It then throws TooNewVersion when the assembly's commit date is more
		/// than 13 months after the begin date, for example a build 14 months later.
		/// </summary>
		public void ValidAllowDate()
		{
			State.IsNotDisposed(this, IsDisposed);
			State.IsTrue(IsInitialized, string.Format("{0} is not initialized.", nameof(ProtectionService)));

			var now = DateTime.Now;
			if ((LicenseConstraints.BeginAllowedDate != DateTime.MinValue && now < LicenseConstraints.BeginAllowedDate) ||
				(LicenseConstraints.EndAllowedDate != DateTime.MinValue && now > LicenseConstraints.EndAllowedDate))
			{
				throw new ProtectionException(ProtectionErrorCode.LicenseDateExpired);
			}

			var assemblyDate = new AssemblyInfo(System.Reflection.Assembly.GetAssembly(typeof(Kernel))).CommitDate;
			if (LicenseConstraints.BeginAllowedDate != DateTime.MinValue && assemblyDate.HasValue)
			{
				if (assemblyDate > LicenseConstraints.BeginAllowedDate.AddMonths(AllowUpdatedPeriodInMonth))
				{
					throw new ProtectionException(ProtectionErrorCode.TooNewVersion);
				}
			}
		}

		/// <summary>
		/// Devel and NoLicense dongles allow every signature. Otherwise the license's table
		/// decides, and a missing table or missing entry gives Undefined.
		/// </summary>
		public SignaturePermission VerifySignature(Signature signature)
		{
			Argument.IsNotNull(signature, "signature");
			State.IsNotDisposed(this, IsDisposed);
			State.IsTrue(IsInitialized, string.Format("{0} is not initialized.", nameof(ProtectionService)));

			if ((_guardantType == GuardantType.Devel) ||
				(_guardantType == GuardantType.NoLicense))
			{
				return SignaturePermission.Allow;
			}

			var signatures = LicenseConstraints.Signatures;
			if (signatures == null)
			{
				return SignaturePermission.Undefined;
			}

			SignaturePermission permission;
			if (!signatures.TryGetValue(signature, out permission))
			{
				return SignaturePermission.Undefined;
			}

			return permission;
		}

		#endregion

		#region Static methods

		private static Mutex CreateInstanceMutex()
		{
			// Requests initial ownership. A false createdNew means the name already exists, so the
			// handle is closed and AnotherInstanceIsRunning is thrown.
			var mutex = new Mutex(true, MutexName, out var result, GetAllowEveryoneMutexSecurity());
			if (result) return mutex;
			mutex.Dispose();

			throw new ProtectionException(ProtectionErrorCode.AnotherInstanceIsRunning);
		}

		/// <summary>
		/// Grants full control to the world SID so that processes running under any account can
		/// open the mutex.
		/// </summary>
		private static MutexSecurity GetAllowEveryoneMutexSecurity()
		{
			var mutexSecurity = new MutexSecurity();
			var mutexAccessRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
				MutexRights.FullControl, AccessControlType.Allow);
			mutexSecurity.AddAccessRule(mutexAccessRule);
			return mutexSecurity;
		}

		#endregion
	}
}
