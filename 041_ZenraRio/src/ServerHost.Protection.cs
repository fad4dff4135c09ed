/*
 * Checks the hardware protection key and the license before the server may run.
 * InitializeProtection resets the key, then follows one of two paths: when IsProtectionPresent is
 * true it reads an ID from the Guardant key and logs in with it; otherwise it waits for the
 * monitoring service and compares the HASP key's ID with the licensed one through
 * ConfigStorageWriter. ValidateLicense calls it first, then checks devices, OS edition and expiry.
 * When _KcF5nfClwL5M7pE9PpNcfjVXion is set, it also reads two policy files and decrypts a 244-byte
 * block from each with the key. The methods share guardantHandle, hasp, LicenseParameters and
 * keyBytes, and each failure reports a ServerProblems value and returns false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceProcess;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.PlatformDependent.Daemon.Exceptions;
using Guardant;

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter
{
#region Защита

    /// <summary>
    /// Выполнение инициализации ядра защиты ключом Guardant Code.
    /// </summary>
    /// <returns>Признак того, что инициализация прошла успешно.</returns>
    private bool InitializeProtection()
    {
        // Only ReleaseProtectionKey is guarded here; any exception it throws is treated as a
        // driver start failure. Exceptions from later steps reach the catch in ValidateLicense.
        try
        {
            ReleaseProtectionKey();
        }
        catch (Exception)
        {
            WriteLog($"Ошибка инициализации аппаратной защиты");

            ReportEvent(this, $"Невозможно инициализировать драйвер защиты");

            ReportServerProblem(ServerProblems.ProtectionInitFailure);

            return false;
        }

        if (!IsProtectionKeyAvailable())
        {
            WriteLog($"Не найден аппаратный ключ");

            ReportEvent(this, "Не найден аппаратный ключ");

            ReportServerProblem(ServerProblems.KeyNotFound);

            return false;
        }

        if (IsProtectionPresent())
        {
            uint id = GetProtectionVersion();

            // An ID of 0 is treated as a failed read, so the license ID is never set to 0 on this
            // path.
            if (id == 0)
            {
                WriteLog($"Ошибка чтения ID лицензии из ключа");

                ReportEvent(this, "Ошибка чтения ID лицензии из ключа");

                ReportServerProblem(ServerProblems.ProtectionInitFailure);

                return false;
            }

            Gardalor.Config.LicenseCheckHelper.LicenseId = id.ToString(CultureInfo.InvariantCulture);

            logger.LogInfo($"Идентификатор клиента приложения: {Gardalor.Config.LicenseCheckHelper.LicenseId}");

            // The ID read from the key is also the login argument; on success guardantHandle holds
            // the handle used by the later Transform calls.
            bool keyLinkingResult = GuardantApi.Login(id, ref guardantHandle);

            if (keyLinkingResult)
            {
                // isLoaded is set as soon as login succeeds, so it stays true even if the handle
                // check below then fails.
                isLoaded = true;

                keyLinkingResult = GuardantApi.IsHandleValid(guardantHandle);
            }

            if (!keyLinkingResult)
            {
                Console.WriteLine("Ошибка лицензирования");

                ErrorReporter.ShowError(this, "_HASP_ERROR_");

                ServerProblemReporter.Report(ServerProblems.AccessFailure);

                return false;
            }
        }
        else
        {
            // Blocks for up to about 30 seconds, but does not stop this method if the service
            // never reaches Running.
            WaitForServiceRunning();

            ConfigStorageWriter.HaspInfo keyInfo = ConfigStorageWriter.GetKeyProvider();

            // A KeyId of 0 means no key was found.
            if (keyInfo.KeyId == 0)
            {
                Console.WriteLine("Необходимо подключить аппаратный ключ защиты");

                ErrorReporter.ShowError(
                    this,
                    "Аппаратный ключ защиты не подключен"
                );

                ServerProblemReporter.Report(ServerProblems.NoKeyConnected);

                return false;
            }

            logger.LogInfo($"Найден ключ ({keyInfo.KeyId},{keyInfo.KeyNumber})");

            ulong licensedKeyId = ConfigStorageWriter.GetLicensedKeyId();

            ulong keyId = keyInfo.KeyId;

            // LicenseId is assigned before the comparison below, so it holds the attached key's ID
            // even when that key is rejected.
            Gardalor.Config.LicenseCheckHelper.LicenseId = keyId.ToString();

            logger.LogInfo($"Идентификатор ключа в лицензии: {licensedKeyId}");

            // The attached key must match the ID stored in the license; for example, a license for
            // key 1001 with key 1002 attached fails here with KeyNotAccessing.
            if (licensedKeyId != keyInfo.KeyId)
            {
                Console.WriteLine("Неверный аппаратный ключ защиты. Вставьте использующийся для данной установки лицензии ключ защиты");

                ErrorReporter.ShowError(this, "Неверный аппаратный ключ защиты");

                ServerProblemReporter.Report(ServerProblems.KeyNotAccessing);

                return false;
            }

            // The opened hasp object is kept in a field because ValidateLicense later passes it to
            // ConfigStorageWriter.Transform.
            hasp = ConfigStorageWriter.OpenHasp();

            if (hasp == null)
            {
                Console.WriteLine("Ошибка инициализации политкона");
                
                ErrorReporter.ShowError(this, "Ошибка инициализации модуля устроийства");
                
                ServerProblemReporter.Report(ServerProblems.PolicyFormNotInitialized);
            
                return false;
            }
            
            if (_KcF5nfClwL5M7pE9PpNcfjVXion)
            {
                RegisterKeyId(keyInfo.KeyId);
            }
        }

        return true;
    }

    private bool ValidateLicense()
    {
        try
        {
            // Steps run in order and stop at the first failure: flag, key, license parameters,
            // devices, OS, expiry, then the policy blocks.
            if (!IsSpecialFlagSet()) return false;

            if (!InitializeProtection()) return false;

            List<int> contracts = GetCameraIndices();
            
            LicenseParameters = CreateLicParams(contracts);

            ReportEvent(this, GetLicenseLogString(LicenseParameters));

            if (!CheckDeviceRegistrations())
            {
                WriteLog($"Обноружено неразрешленное оборудование. Пожалуйста, обратитесь в отдел по работе с клиентами ООО «Elrovia Солюшнз». ");

                ReportEvent(this, $"Обнаружено неразрешенное оборудвоание");

                ReportServerProblem(ServerProblems.UnfixedEquipmentDetected);

                return false;
            }

            if (!CheckProductEdition())
            {
                WriteLog($"Лицензионный запрет на работу приложения на операционной системе. ");

                ReportEvent(this, $"Лицензионный запрет на работу приложения на операционной системе");

                ReportServerProblem(ServerProblems.OperatingSystemDenied);

                return false;
            }

            // Expiry is compared with local time; a license with no time limit skips this check.
            if (GetLicenseTimeLimit(LicenseParameters).HasValue)
            {
                if (GetLicenseTimeLimit(LicenseParameters).Value < DateTime.Now)
                {
                    WriteLog(FormatText("Срок действия лицензии истек ({0}).  ", GetLicenseTimeLimitText(LicenseParameters)));

                    ReportEvent(this, FormatText("Срок действия лицензии истек ({0})", GetLicenseTimeLimitText(LicenseParameters)));

                    ReportServerProblem((ServerProblems)ExpiredProblemCode);

                    return false;
                }
            }

            // Offsets of the encrypted block depend on the key type. On the Guardant path, the
            // first file's block is at 4 + 432 = 436 and the second at 4 + 864 = 868. On the other
            // path they are at 8 + 312 = 320 and 8 + 624 = 632.
            int policyHeaderLength = IsProtectionPresent() ? 4 : 8;
            
            int countContractsGuids = 40;

            int policyZoneLength = IsProtectionPresent() ? 432 : 312;

            if (_KcF5nfClwL5M7pE9PpNcfjVXion)
            {
                // Each decoded byte is widened to one char, so the resulting file name holds only
                // characters 0–255.
                byte[] policyFirstBytes = DecodeBase64("Main.jpg");

                char[] policyFirstBytesAsChars = new char[policyFirstBytes.Length];

                for (int i = 0; i < policyFirstBytesAsChars.Length; i++)
                    policyFirstBytesAsChars[i] = (char)policyFirstBytes[i];

                string policyFileName = CreateStringFromChars(policyFirstBytesAsChars);

                // The file must exist even when keyBytes is set, because the null check throws
                // before keyBytes replaces the data.
                byte[] policyData = ReadFileBytes(CombinePaths(GetInstallPath(), policyFileName));

                if (policyData == null)
                {
                    throw CreateException("Policy file not found");
                }
                
                // When keyBytes is set, it replaces the file contents and fixed offsets are used
                // instead of the computed ones.
                if (keyBytes != null)
                {
                    policyData = keyBytes;
                }

                DateTime validUntil;

                byte[] policyHeader;

                byte[] restrictions;
                
                using (MemoryStream policyStream = CreateMemoryStream(policyData))
                using (BinaryReader reader = CreateBinaryReader(policyStream))
                {
                    if (IsProtectionPresent())
                    {
                        ReadUInt32(reader);
                    }
                    
                    if (keyBytes == null)
                    {
                        SeekStream(policyStream, policyHeaderLength + policyZoneLength, SeekOrigin.Begin);
                    }
                    else
                    {
                        // With keyBytes the 180-byte header is not read, so the timestamp is taken
                        // directly at offset 252.
                        SeekStream(policyStream, 252, SeekOrigin.Begin);
                    }

                    // The header is 60 + 3 × 40 = 180 bytes and is read only to move past it; its
                    // contents are not used afterwards.
                    policyHeader = new byte[60 + 3 * countContractsGuids];

                    if (keyBytes == null)
                    {
                        ReadStreamBytes(policyStream, policyHeader, 0, policyHeader.Length);
                    }

                    // The 8-byte file time read here is stored in a field and also serves as the
                    // 8-byte IV for decrypting the block that follows.
                    validUntil = DateTime.FromFileTimeUtc(ReadInt64Value(reader));
                    
                    restrictions = new byte[244];

                    ReadStreamBytes(policyStream, restrictions, 0, restrictions.Length);
                }
                
                _NbSVSAw6A8Zcc0UhEF93xX7Naci = validUntil;
                
                if (IsProtectionPresent())
                {
                    // Decrypts restrictions in place with algorithm 2 in CFB mode, using the bytes
                    // of validUntil as the IV. The hasp branch uses the same algorithm number and
                    // time value.
                    GuardantApi.Transform(
                        guardantHandle,
                        ToGrdAlgNum(2u),
                        restrictions,
                        AddGrdAm(GrdAM.CFB, GrdAM.Decrypt),
                        BitConverter.GetBytes(validUntil.ToFileTimeUtc()));
                }
                else
                {
                    ConfigStorageWriter.Transform(
                        hasp,
                        2,
                        restrictions,
                        validUntil.ToFileTimeUtc()
                        );
                }

                // The decrypted 244 bytes from the first file are kept in cachedBuffer.
                cachedBuffer = restrictions;
                
                // The second file has the same name as the first but is read from the config
                // folder, and its block is decrypted with algorithm 4.
                byte[] geoMapData = FileOps.ReadAllBytes(Path.Combine(AppPaths.GetConfigFolder(), policyFileName));
                
                if (geoMapData == null)
                    throw new Exception("Не найден файл геоинформации");

                if (keyBytes != null)
                {
                    geoMapData = keyBytes;
                }
                
                using (MemoryStream geoMapStream = new MemoryStream(geoMapData))
                using (BinaryReader reader = new BinaryReader(geoMapStream))
                {
                    // Unlike the first block, the choice between Guardant and hasp here depends on
                    // ChannelLimits.IsEnabled, not on IsProtectionPresent.
                    if (ChannelLimits.IsEnabled())
                    {
                        reader.ReadUInt32();
                    }
                    
                    if (keyBytes == null)
                    {
                        // In the keyBytes case this block is read from offset 504, after the first
                        // block's region.
                        geoMapStream.Seek(policyHeaderLength + policyZoneLength * 2, SeekOrigin.Begin);
                    }
                    else
                    {
                        geoMapStream.Seek(504, SeekOrigin.Begin);
                    }
                    
                    policyHeader = new byte[60 + 3 * countContractsGuids];

                    if (keyBytes == null)
                    {
                        geoMapStream.Read(policyHeader, 0, policyHeader.Length);
                    }

                    validUntil = DateTime.FromFileTimeUtc(reader.ReadInt64());

                    restrictions = new byte[244];

                    geoMapStream.Read(restrictions, 0, restrictions.Length);
                }

                // The timestamp and the decrypted block from the second file go to
                // InfoChannelRequestProcessor.K2CLdt and K2CScb.
                InfoChannelRequestProcessor.K2CLdt = validUntil;

                if (ChannelLimits.IsEnabled())
                {
                    GuardantApi.Transform(
                        guardantHandle,
                        ToGrdAlgNum(4u),
                        restrictions,
                        GrdAM.CFB | GrdAM.Decrypt,
                        BitConverter.GetBytes(validUntil.ToFileTimeUtc()));
                }
                else
                {
                    ConfigStorageWriter.Transform(
                        hasp,
                        4,
                        restrictions,
                        validUntil.ToFileTimeUtc()
                        );
                }

                InfoChannelRequestProcessor.K2CScb = restrictions;
            }
        }
        catch (Exception ex)
        {
            // Any exception, including a missing policy file or a failure in
            // WaitForServiceRunning, is logged and ends validation with false.
            ErrorLog.LogException(ex, "Ошибка при проверке лицензии");

            return false;
        }

        return true;
    }

    /// <summary>
    /// Проверка разрешённого оборудования.
    /// </summary>
    private bool CheckDeviceRegistrations()
    {
        // Collects the brand name of every registered device type, keeping duplicates, for
        // BrandLicenseChecker to compare against the license's product type.
        List<String> deviceBrands = GetDeviceRegistry().DeviceTypes.Values.Select(a => a.DevTypeBrandName).ToList();

        var licenseDeviceBrandChecker = new BrandLicenseChecker(GetProductType(LicenseParameters), deviceBrands, IsProductEditionValid());

        return licenseDeviceBrandChecker.IsAllowedForLicense();
    }

    /// <summary>
    /// Проверка разрешённой операционной системы.
    /// </summary>
    private bool CheckProductEdition()
    {
        ProductEditions licenseEdition = ResolveProductEdition(LicenseParameters);
        
        // A Demo edition license runs on any OS.
        if (licenseEdition == ProductEditions.Demo) return true;
        
        string licenseOs = GetProductEditionName(licenseEdition);
        
        string operationSystemName = GetSystemInfoText(CreateSystemInfo());

        // The OS name must equal the licensed edition name exactly, apart from case.
        return CompareStrings(licenseOs, operationSystemName, StringComparison.InvariantCultureIgnoreCase) == 0;
    }
#endregion
#region Сервис мониторинга

    private void WaitForServiceRunning()
    {
        try
        {
            var service = GetHardwareInfoSource(_LHOM5C0bvPN95oI6ASbs2oueVvU);
            
            string serviceName = GetServiceText(GetServiceName(_LHOM5C0bvPN95oI6ASbs2oueVvU));

            // Checks the service status up to 60 times, 500 ms apart.
            for (int i = 0; i < 60; i++)
            {
                if (GetServiceStatus(service, serviceName) == ServiceControllerStatus.Running)
                {
                    // The extra pause happens only when the service was not running at the first
                    // check, giving it time to settle after starting.
                    if (i != 0)
                        Pause(500);
                    return;
                }

                Pause(500);
            }

            // Reached after all 60 checks fail; an error is written but the method returns
            // normally.
            WriteError(@"Невозможно запустить сервис ""Callevel Horizont Daemon""");
        }
        catch (DaemonNotFoundException ex)
        {
            // Only DaemonNotFoundException is handled here; any other exception propagates to the
            // caller.
            LogServiceException(this, ex, @"Не удалось остановить сервис ""{0}"": {1}");
        }
    }

#endregion
}
