/*
 * Imports a semicolon-separated file into the car catalogue. ShowCsvFileImportDialogSynchronously
 * lets the user pick a file and remembers its path. ImportAsync then loads the current records and
 * groups, parses the file, and adds the group names not yet known. For each parsed line it updates
 * a matching record or adds a new one. Results come back as a bool with a localized text in Msg,
 * and failures during parsing and storing are logged rather than thrown.
 */
using Localization.Strings.AutoVPRSPlugin;
using Microsoft.Win32;
using PlateRecognition.Client.Common;
using PlateRecognition.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PlateRecognition.Client.ImportExport
{
    internal class CarDatabaseImporter
    {
        /// <summary>
        /// Last user-facing message; it is not cleared between calls.
        /// </summary>
        public string Msg;
        private string _fullPathFileName;
        private readonly ICarDatabaseRemoteProvider _carCatalogProvider;

        internal CarDatabaseImporter(ICarDatabaseRemoteProvider carCatalogProvider)
        {
            _carCatalogProvider = carCatalogProvider;
        }

        internal bool ShowCsvFileImportDialogSynchronously()
        {
            try
            {
                var dialog = new OpenFileDialog
                {
                    CheckPathExists = true,
                    Title = Catalog.ImportFile,
                    Filter = "Csv Files (*.csv)|*.csv",
                };

                // Cancel (false) or null returns false and leaves Msg untouched.
                var showDialogResult = dialog.ShowDialog();
                if (showDialogResult != true)
                    return false;

                _fullPathFileName = dialog.FileName;
                return true;
            }
            catch (IOException ioEx)
            {
                var errorMessage = CarCatalog.ImportFileAccessErrore;
                Msg = errorMessage;
                PlateRecognitionCommon.Logger.LogException(ioEx, info: errorMessage);
                return false;
            }
            catch (Exception ex)
            {
                var errorMessage = CarCatalog.ImportErrorMsg;
                Msg = errorMessage;
                PlateRecognitionCommon.Logger.LogException(ex, info: "");
                return false;
            }
        }

        internal async Task<bool> ImportAsync()
        {
            // Records are loaded to find matches and groups to avoid re-adding known names. Both
            // calls sit outside the try block, so their exceptions reach the caller and Msg is not
            // set.
            var carCatalogRecords = await _carCatalogProvider.GetRecordsAsync();
            var carCatalogGroups = await _carCatalogProvider.GetGroupsAsync();

            try
            {
                var recordsGroupsSnapshot = ReadRecordsFromCsvFile(carCatalogGroups);

                var recordsFromCsvFile = recordsGroupsSnapshot.Records;
                var groups = recordsGroupsSnapshot.Groups;

                // Groups are stored first, before the records that reference them.
                foreach (var carCatalogGroup in groups)
                {
                    await _carCatalogProvider.AddGroupAsync(carCatalogGroup);
                }

                foreach (var itemCvsRecord in recordsFromCsvFile)
                {
                    // The first loaded record whose Like accepts the file's plate is updated; if
                    // none does, the parsed record is added as new.
                    var existingCarCatalogRecord = carCatalogRecords.FirstOrDefault(rec => rec.Like(itemCvsRecord.LicensePlateNumber));
                    if (existingCarCatalogRecord != null)
                    {
                        existingCarCatalogRecord.CarColor = itemCvsRecord.CarColor;
                        existingCarCatalogRecord.CarOwnerSecondName = itemCvsRecord.CarOwnerSecondName;
                        existingCarCatalogRecord.CarOwnerThirdName = itemCvsRecord.CarOwnerThirdName;
                        existingCarCatalogRecord.CarModel = itemCvsRecord.CarModel;
                        existingCarCatalogRecord.CarOwnerFirstName = itemCvsRecord.CarOwnerFirstName;
                        existingCarCatalogRecord.Groups = itemCvsRecord.Groups;
                        existingCarCatalogRecord.AdditionalInfo = itemCvsRecord.AdditionalInfo;
                        await _carCatalogProvider.UpdateRecordAsync(existingCarCatalogRecord);
                    }
                    else
                        await _carCatalogProvider.AddRecordAsync(itemCvsRecord);
                }

                // The count covers all parsed lines, updates and additions together.
                Msg = string.Format(CarCatalog.ImportSuccess, recordsFromCsvFile.Count);
                return true;
            }
            catch (Exception e)
            {
                // Any failure while reading or storing, provider errors included, reports the
                // file-access message.
                var errorMessage = CarCatalog.ImportFileAccessErrore;
                Msg = errorMessage;
                PlateRecognitionCommon.Logger.LogException(e, info: errorMessage);
                return false;
            }
        }

        /// <summary>
        /// Returns the groups that are not yet in the catalogue, plus one record per line. Lines
        /// with too few fields are skipped.
        /// </summary>
        private RecordsGroupsSnapshot ReadRecordsFromCsvFile(List<CarGroup> allCarCatalogGroups)
        {
            var filePath = _fullPathFileName;
            var outCollection = new List<CarRecord>();
            var outCarCatalogGroup = new List<CarGroup>();
            // A copy, so that groups created while reading do not change the caller's list.
            allCarCatalogGroups = allCarCatalogGroups.ToList();

            // FileShare.ReadWrite lets the file be read while another program still has it open
            // for writing.
            using (var sr = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var line = sr.ReadLine();
                while (line != null)
                {
                    // The line is split on every semicolon, with no quote handling. An exported
                    // line ends in ';', so it splits into 13 parts and the last, empty part is
                    // ignored.
                    var fields = line.Split(';');

                    // A short line, including a blank line (one field), is skipped and reading
                    // goes on with the next line.
                    if (fields.Length < 12)
                    {
                        line = sr.ReadLine();
                        continue;
                    }

                    // Field 1, the plate type, is never read.
                    var licencePlateNumber = fields[0];
                    var carOwnerSecondName = fields[2];
                    var carOwnerFirstName = fields[3];
                    var carOwnerThirdName = fields[4];
                    // Region, property form and property kind have no record fields of their own;
                    // they are appended to the additional info below.
                    var regionCode = fields[5];
                    var propertyFormType = fields[6];
                    var propertyKind = fields[7];
                    var additionalInfo = fields[8];

                    var carMake = fields[9];
                    var carColor = fields[10];
                    var carGroupsStr = fields[11];

                    // "A,B" gives ["A","B"], while an empty column gives one empty name, which is
                    // filtered out below.
                    var carGroupNames = carGroupsStr.Split(',');

                    //take groups that don't exist with filtering 
                    var resultGroupArray = carGroupNames.Where(grName =>
                            !allCarCatalogGroups.Exists(c => c.Like(grName)))
                        .Where(a => !string.IsNullOrEmpty(a))
                        .Select(grName => new CarGroup(Guid.NewGuid(), grName, 0)).ToList();


                    // Names that no known group matches through Like become new groups with fresh
                    // Guids, with the names kept exactly as written.
                    outCarCatalogGroup.AddRange(resultGroupArray);
                    // Added to the working list too, so that a new name appearing on later lines
                    // reuses the group created the first time.
                    allCarCatalogGroups.AddRange(resultGroupArray);

                    // Groups are attached by exact, case-sensitive Name equality with the split
                    // names.
                    var carCatalogGroups = allCarCatalogGroups.Where(carCatalogGroup => carGroupNames.Contains(carCatalogGroup.Name)).ToList();

                    {
                        // Non-empty extra columns are appended after ", ": info "X", region "77",
                        // an empty form and kind "K" give "X, 77, K".
                        additionalInfo +=
                            GetAdditinalString(regionCode) +
                            GetAdditinalString(propertyFormType) +
                            GetAdditinalString(propertyKind);

                        // With empty info the text would start with the separator: region "77"
                        // alone gives ", 77", which becomes "77".
                        if (additionalInfo.StartsWith(", "))
                            additionalInfo = additionalInfo.Remove(0,2);
                    }
                    // Letters are uppercased but whitespace is kept as read.
                    licencePlateNumber = licencePlateNumber.ToUpperInvariant();
                    var carCatalogRecord = new CarRecord
                    {
                        LicensePlateNumber = licencePlateNumber.ToUpperInvariant(),
                        CarModel = carMake,
                        CarColor = carColor,
                        CarOwnerSecondName = carOwnerSecondName,
                        CarOwnerFirstName = carOwnerFirstName,
                        CarOwnerThirdName = carOwnerThirdName,
                        AdditionalInfo = additionalInfo,
                        Groups = carCatalogGroups
                        
                    };
                    outCollection.Add(carCatalogRecord);
                    line = sr.ReadLine();
                }
            }

            // Pairs the groups that must be created with the records parsed from the file.
            return new RecordsGroupsSnapshot(outCarCatalogGroup, outCollection);
        }

        /// <summary>
        /// Null or empty gives empty text; anything else gets a ", " prefix.
        /// </summary>
        private string GetAdditinalString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return String.Empty;
            }
            else
            {
                return ", " + s;
            }
        }

        /// <summary>
        /// Read-only pair returned by ReadRecordsFromCsvFile to ImportAsync.
        /// </summary>
        private class RecordsGroupsSnapshot
        {
            public List<CarGroup> Groups { get; }
            public List<CarRecord> Records { get; }

            public RecordsGroupsSnapshot(List<CarGroup> groups, List<CarRecord> records)
            {
                Groups = groups;
                Records = records;
            }
        }
    }
}
