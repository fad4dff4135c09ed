/*
 * Checks that the server is licensed and raises a system event when it is not. VerifyLicense and
 * ValidateLicenseOnTimer both take a state object, as timer callbacks do, and both follow the same
 * two paths. When ShouldSkipCheck returns true they compare signatures under a shared lock.
 * Otherwise they only confirm that a hardware key handle is valid, trying three times.
 * VerifyLicense builds the static signed buffer and key blob. The timer variant reuses them and
 * only re-reads the license file. Failures go out as two different events.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using Gardalor;
using Gardalor.Protection;
using Gardalor.RealTimeFrameProviding;
using Guardant;

internal static class LicenseVerifier
{
	/// <summary>
	/// Filled by LoadSignatures during VerifyLicense and read again by ValidateLicenseOnTimer; it
	/// stays null until a first full check has run.
	/// </summary>
	private static byte[] hardwareKeyBlob;

	/// <summary>
	/// The data covered by the RSA signature: a 16-byte header followed by one 64-byte transformed
	/// block per license.
	/// </summary>
	private static byte[] signedData;

	public static System.Threading.Timer HeartbeatTimer;

	public static System.Threading.Timer RetryTimer;

	public static System.Threading.Timer ValidationTimer;

	public static System.Threading.Timer CheckTimer;

	/// <summary>
	/// With two waits between three attempts, a missing key is reported about 20 seconds after the
	/// first try.
	/// </summary>
	private const int RetryDelayMs = 10000;

	private static bool IsDongleAvailable()
	{
		return IsHandleValid((Handle)GetHardwareKey());
	}

	public static void VerifyLicense(object state)
	{
		try
		{
			// True selects the full signature check; false falls through to the hardware-key
			// presence check only.
			if (ShouldSkipCheck())
			{
				object lockObject = syncRoot;
				bool lockTaken = false;
				try
				{
					EnterMonitor(lockObject, ref lockTaken);
					byte[] keySignature = new byte[256];
					byte[] fileSignature = new byte[256];
					// Sized 16 + 64·n; for example n = 4 gives 272 bytes, matching the loop in
					// LoadSignatures.
					signedData = new byte[16 + 64 * GetLicenseCount()];
					LoadSignatures(keySignature, fileSignature);
					CheckSignature(keySignature, fileSignature);
					// Returning inside the try still runs the finally, so the lock is released.
					return;
				}
				finally
				{
					if (lockTaken)
					{
						ExitMonitor(lockObject);
					}
				}
			}
			// Each retry is tried only when the one before it failed; a key that turns up on any
			// attempt ends the method without an event.
			if (!IsDongleAvailable())
			{
				LogInfo(GetLogger(Module.z<string>(3690332651u)), Module.y<string>(2929017241u));
				Sleep(RetryDelayMs);
				if (!IsDongleAvailable())
				{
					LogInfo(GetLogger(Module.z<string>(3690332651u)), Module.u<string>(3126342401u));
					Sleep(RetryDelayMs);
					if (!IsDongleAvailable())
					{
						LogInfo(GetLogger(Module.y<string>(2700214543u)), Module.y<string>(1670843777u));
						RaiseLicenseFailure();
					}
				}
			}
		}
		catch (Exception ex)
		{
			LogException(ex, Module.w<string>(2710012847u));
			if (LicenseSettings.IsVerboseLogging)
			{
				LogInfo(GetLogger(Module.v<string>(1032013060u)), Module.u<string>(2129592053u));
			}
			// Any exception on either path counts as a license failure.
			RaiseLicenseFailure();
		}
	}

	private static void LoadSignatures(byte[] keySignature, byte[] fileSignature)
	{
		byte[] licenseFile = LoadLicenseFile();
		LicFileTypes fileType = GetLicenseFileType(licenseFile);
		hardwareKeyBlob = GetKeyBlob(GetKeyProvider().KeyId);
		// File bytes 8–23 become signedData bytes 0–15.
		CopyBytes(licenseFile, 8, signedData, 0, 16);
		for (int i = 0; i < GetLicenseCount(); i++)
		{
			byte[] block = new byte[64];
			// Compact files pack records every 60 bytes, others every 312; for i = 1 the record
			// starts at byte 84 or 336. Only the first 60 bytes are copied, so the last 4 of the
			// 64-byte block stay zero.
			if (fileType == LicFileTypes.Compact)
			{
				CopyBytes(licenseFile, 24 + i * 60, block, 0, 60);
			}
			else
			{
				CopyBytes(licenseFile, 24 + i * 312, block, 0, 60);
			}
			// The transformed block lands at 16 + 64·i, for example byte 80 when i = 1.
			CopyArray(TransformBlock(block), signedData, 16 + i * 64);
		}
		// For n = 2 the key signature is blob bytes 136–391, and the file signature is file bytes
		// 648–903. The file offset uses the 312-byte stride whatever the file type.
		CopyBytes(hardwareKeyBlob, 16 + 60 * GetLicenseCount(), keySignature, 0, 256);
		CopyBytes(licenseFile, 24 + 312 * GetLicenseCount(), fileSignature, 0, 256);
	}

	private static void CheckSignature(byte[] keySignature, byte[] fileSignature)
	{
		// Compares the two 256-byte signatures byte by byte before any cryptography.
		for (int i = 0; i < 256; i++)
		{
			if (fileSignature[i] != keySignature[i])
			{
				if (LicenseSettings.IsVerboseLogging)
				{
					LogInfo(GetLogger(Module.v<string>(1032013060u)), Module.w<string>(2266481510u));
				}
				RaiseLicenseFailure();
			}
		}
		// KeyNumber 1 selects the exchange key slot. With PersistKeyInCsp false, the container the
		// provider creates is not kept after disposal.
		CspParameters cspParameters = CreateCspParameters();
		cspParameters.KeyNumber = 1;
		RSACryptoServiceProvider rsa = CreateRsaProvider(2048, cspParameters);
		try
		{
			SetPersistKeyInCsp(rsa, false);
			// The imported public key replaces the 2048-bit key generated at construction.
			ImportXmlKey(rsa, Module.z<string>(2986056791u));
			// Checks the RSA/SHA-1 signature over signedData against the key signature. The bytes
			// were already compared, so this also validates the file's signature.
			if (!VerifyData(rsa, signedData, CreateSha1Provider(), keySignature))
			{
				if (LicenseSettings.IsVerboseLogging)
				{
					LogInfo(GetLogger(Module.z<string>(3690332651u)), Module.v<string>(789963783u));
				}
				RaiseLicenseFailure();
			}
		}
		finally
		{
			// PersistKeyInCsp is set false again before disposal, so nothing is left behind even
			// if the import or verify threw.
			SetPersistKeyInCsp(rsa, false);
			if (rsa != null)
			{
				DisposeResource(rsa);
			}
		}
	}

	private static void RaiseLicenseFailure()
	{
		try
		{
			// Sends a server event with code 35 and a fresh id as a System event from the Server
			// initiator; if sending fails, it is only logged.
			DistributeEvent(CreateCoreEvent(CreateServerUcmEvent(35, Guid.NewGuid()), GetInitiator(SystemInitiatorTypes.Server), EventCategories.System));
		}
		catch (Exception ex)
		{
			LogException(ex, Module.y<string>(2973241375u));
		}
	}

	/// <summary>
	/// Depends on hardwareKeyBlob and signedData from an earlier VerifyLicense. If they are still
	/// null, BlockCopy throws and the catch raises a validation failure. The license file is
	/// re-read on every call, so a changed file is compared afresh.
	/// </summary>
	public static void ValidateLicenseOnTimer(object state)
	{
		try
		{
			if (ShouldSkipCheck())
			{
				object lockObject = syncRoot;
				bool lockTaken = false;
				try
				{
					EnterMonitor(lockObject, ref lockTaken);
					byte[] licenseFile = LoadLicenseFile();
					byte[] keySignature = new byte[256];
					byte[] fileSignature = new byte[256];
					CopyBytes(hardwareKeyBlob, 16 + 60 * GetLicenseCount(), keySignature, 0, 256);
					CopyBytes(licenseFile, 24 + 312 * GetLicenseCount(), fileSignature, 0, 256);
					CheckSignatureOnTimer(keySignature, fileSignature);
					return;
				}
				finally
				{
					if (lockTaken)
					{
						ExitMonitor(lockObject);
					}
				}
			}
			if (!IsDongleAvailable())
			{
				LogInfo(GetLogger(Module.y<string>(2700214543u)), Module.v<string>(1312874879u));
				Sleep(RetryDelayMs);
				if (!IsDongleAvailable())
				{
					LogInfo(GetLogger(Module.y<string>(2700214543u)), Module.z<string>(28555172u));
					Sleep(RetryDelayMs);
					if (!IsDongleAvailable())
					{
						LogInfo(GetLogger(Module.z<string>(3690332651u)), Module.u<string>(2687573312u));
						RaiseValidationFailure();
					}
				}
			}
		}
		catch (Exception ex)
		{
			LogException(ex, Module.v<string>(4244725171u));
			RaiseValidationFailure();
		}
	}

	/// <summary>
	/// Same checks as CheckSignature, but failures raise the validation event instead of the
	/// license event.
	/// </summary>
	private static void CheckSignatureOnTimer(byte[] keySignature, byte[] fileSignature)
	{
		for (int i = 0; i < 256; i++)
		{
			if (fileSignature[i] != keySignature[i])
			{
				if (LicenseSettings.IsVerboseLogging)
				{
					LogInfo(GetLogger(Module.w<string>(749388453u)), Module.y<string>(1389788596u));
				}
				RaiseValidationFailure();
			}
		}
		CspParameters cspParameters = CreateCspParameters();
		cspParameters.KeyNumber = 1;
		RSACryptoServiceProvider rsa = CreateRsaProvider(2048, cspParameters);
		try
		{
			SetPersistKeyInCsp(rsa, false);
			ImportXmlKey(rsa, Module.z<string>(2986056791u));
			if (!VerifyData(rsa, signedData, CreateSha1Provider(), keySignature))
			{
				if (LicenseSettings.IsVerboseLogging)
				{
					LogInfo(GetLogger(Module.z<string>(3690332651u)), Module.y<string>(4231414839u));
				}
				RaiseValidationFailure();
			}
		}
		finally
		{
			SetPersistKeyInCsp(rsa, false);
			if (rsa != null)
			{
				DisposeResource(rsa);
			}
		}
	}

	private static void RaiseValidationFailure()
	{
		try
		{
			DistributeEvent(CreateCoreEvent(CreateServerFcmEvent(), GetInitiator(SystemInitiatorTypes.Server), EventCategories.System));
			// Set only when sending did not throw; nothing in this class resets it.
			IsSystemEventRaised = true;
		}
		catch (Exception ex)
		{
			LogException(ex, Module.u<string>(194041906u));
		}
	}

	/// <summary>
	/// Shared by both entry points, so a timer check and a full verify never touch the static
	/// buffers at the same time.
	/// </summary>
	private static object syncRoot = CreateLockObject();

	public static bool IsSystemEventRaised = false;

	internal static object GetHardwareKey()
	{
		return EventDistributor.CreateGuardantSession();
	}

	internal static bool IsHandleValid(Handle handle)
	{
		return GuardantApi.IsHandleValid(handle);
	}

	internal static bool ShouldSkipCheck()
	{
		return ChannelLimits.IsRunningAsService();
	}

	internal static void EnterMonitor(object lockObject, ref bool lockTaken)
	{
		Monitor.Enter(lockObject, ref lockTaken);
	}

	/// <summary>
	/// This count drives every buffer size and offset above; the file and blob must be long enough
	/// for it, or BlockCopy throws.
	/// </summary>
	internal static int GetLicenseCount()
	{
		return ChannelLimits.GetProcessorCount();
	}

	internal static void ExitMonitor(object lockObject)
	{
		Monitor.Exit(lockObject);
	}

	internal static IMcLogger GetLogger(string name)
	{
		return ErrorLog.GetLogger(name);
	}

	internal static void LogInfo(IMcLogger logger, string message)
	{
		logger.LogInfo(message);
	}

	internal static void Sleep(int milliseconds)
	{
		Thread.Sleep(milliseconds);
	}

	internal static void LogException(Exception ex, string message)
	{
		ErrorLog.LogException(ex, message);
	}

	internal static byte[] LoadLicenseFile()
	{
		return ChannelLimits.ReadLicenseFileBytes();
	}

	internal static LicFileTypes GetLicenseFileType(byte[] licenseFile)
	{
		return ChannelLimits.GetLicenseFileType(licenseFile);
	}

	internal static ConfigStorageWriter.HaspInfo GetKeyProvider()
	{
		return ConfigStorageWriter.GetKeyProvider();
	}

	internal static byte[] GetKeyBlob(ulong keyId)
	{
		return ConfigStorageWriter.GetKeyBlobFromId(keyId);
	}

	/// <summary>
	/// Buffer.BlockCopy throws on null arrays or ranges past the end; the exception reaches the
	/// entry methods' catch blocks.
	/// </summary>
	internal static void CopyBytes(Array source, int sourceOffset, Array destination, int destinationOffset, int count)
	{
		Buffer.BlockCopy(source, sourceOffset, destination, destinationOffset, count);
	}

	internal static byte[] TransformBlock(byte[] block)
	{
		return BlockTransformer.TransformBlock(block);
	}

	internal static void CopyArray(Array source, Array destination, int index)
	{
		source.CopyTo(destination, index);
	}

	internal static CspParameters CreateCspParameters()
	{
		return new CspParameters();
	}

	internal static RSACryptoServiceProvider CreateRsaProvider(int keySize, CspParameters parameters)
	{
		return new RSACryptoServiceProvider(keySize, parameters);
	}

	internal static void SetPersistKeyInCsp(RSACryptoServiceProvider rsa, bool persistKeyInCsp)
	{
		rsa.PersistKeyInCsp = persistKeyInCsp;
	}

	internal static void ImportXmlKey(AsymmetricAlgorithm algorithm, string xml)
	{
		algorithm.FromXmlString(xml);
	}

	internal static SHA1CryptoServiceProvider CreateSha1Provider()
	{
		return new SHA1CryptoServiceProvider();
	}

	/// <summary>
	/// The hash argument is passed through unchanged; in this class it is always a SHA-1 provider.
	/// </summary>
	internal static bool VerifyData(RSACryptoServiceProvider rsa, byte[] data, object hashAlgorithm, byte[] signature)
	{
		return rsa.VerifyData(data, hashAlgorithm, signature);
	}

	internal static void DisposeResource(IDisposable resource)
	{
		resource.Dispose();
	}

	internal static ServerUcmMessageEvent CreateServerUcmEvent(int code, Guid id)
	{
		return new ServerUcmMessageEvent(code, id);
	}

	internal static EventInitiator GetInitiator(SystemInitiatorTypes initiatorType)
	{
		return EventInitiatorFactory.GetInitiator(initiatorType);
	}

	internal static CoreEvent CreateCoreEvent(RawEvent rawEvent, EventInitiator initiator, EventCategories category)
	{
		return CoreEvent.CreateSystemEvent(rawEvent, initiator, category);
	}

	internal static void DistributeEvent(CoreEvent coreEvent)
	{
		EventDistributor.DistributeCoreEvent(coreEvent);
	}

	internal static ServerFcmMessageEvent CreateServerFcmEvent()
	{
		return new ServerFcmMessageEvent();
	}

	internal static object CreateLockObject()
	{
		return new object();
	}
}
