/*
 * Writes the whole car catalogue to a semicolon-separated file in two steps.
 * ShowCsvSaveFileDialogSynchronously asks for a target path and remembers it. ExportAsync then
 * fetches every record from the remote provider, formats one line per record and writes the file.
 * Both steps return a bool, leave a localized text in Msg in most outcomes, and log exceptions
 * instead of throwing them.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Win32;
using Localization.Strings.AutoVPRSPlugin;
using PlateRecognition.Client.Common;
using PlateRecognition.Common;

namespace PlateRecognition.Client.ImportExport
{
    internal class CarDatabaseExporter
    {
        /// <summary>
        /// Last user-facing message; it is not cleared between calls.
        /// </summary>
        public string Msg;
        /// <summary>
        /// Empty until a save dialog is confirmed; ExportAsync refuses to run without it.
        /// </summary>
        private string _fullPathFileName;
        private readonly ICarDatabaseRemoteProvider _carCatalogProvider;

        public CarDatabaseExporter(ICarDatabaseRemoteProvider carCatalogProvider)
        {
            _carCatalogProvider = carCatalogProvider;
        }

        public bool ShowCsvSaveFileDialogSynchronously()
        {
            try
            {
                var dateNowOffset = DateTime.UtcNow;
                // The suggested name is the prefix plus the current UTC time, written with dashes
                // and an underscore so the name contains no colons.
                var dateFormat = dateNowOffset.ToString("dd-MM-yy_HH-mm-ss");
                var fileName = CarCatalog.ExportFilePrefix + dateFormat;
                var openFileDialog = new SaveFileDialog
                {
                    CheckPathExists = true,
                    OverwritePrompt = true,
                    FileName = fileName,
                    Title = CarCatalog.Export,
                    Filter = "Csv Files (*.csv)|*.csv",
                };

                var showDialogResult = openFileDialog.ShowDialog();
                // ShowDialog returns bool?, and both cancel (false) and null count as no choice;
                // Msg is left untouched.
                if (showDialogResult != true)
                    return false;

                // Only the path is remembered; the file is created later by ExportAsync.
                _fullPathFileName = openFileDialog.FileName;
                return true;
            }
            catch (IOException ioEx)
            {
                var errorMessage = CarCatalog.ExportFileAccessErrorMsg;
                Msg = errorMessage;
                PlateRecognitionCommon.Logger.LogException(ioEx, info: errorMessage);
                return false;
            }
            catch (Exception ex)
            {
                var errorMessage = CarCatalog.ExportErrorMsg;
                PlateRecognitionCommon.Logger.LogException(ex, info: errorMessage);
                return false;
            }

        }
        public async Task<bool> ExportAsync()
        {
            try
            {
                // Without a confirmed dialog this returns false and leaves Msg unchanged.
                if (string.IsNullOrEmpty(_fullPathFileName))
                {
                    return false;
                }

                var carRecords = await _carCatalogProvider.GetRecordsAsync();

                var fileContents = ExportCsv(carRecords);
                
                // Replaces any existing file; Encoding.UTF8 writes a byte-order mark first.
                File.WriteAllText(_fullPathFileName, fileContents, Encoding.UTF8);

                // The success text is formatted with the number of exported records.
                Msg = string.Format(CarCatalog.ExportSuccess, carRecords.Count);

                return true;
            }
            catch (IOException ioEx)
            {
                var errorMessage = CarCatalog.ExportFileAccessErrorMsg;
                Msg = errorMessage;
                PlateRecognitionCommon.Logger.LogException(ioEx, info: errorMessage);
                return false;
            }
            catch (Exception ex)
            {
                var errorMessage = CarCatalog.ExportErrorMsg;
                Msg = errorMessage;
                PlateRecognitionCommon.Logger.LogException(ex, info: "");
                return false;
            }
        }
        /// <summary>
        /// Each record becomes one line of 12 fields, each ending in ';'. The columns are: plate,
        /// plate type, second, first and third owner name, region, property form, property kind,
        /// additional info, model, colour and groups. These are the positions CarDatabaseImporter
        /// reads.
        /// </summary>
        private static string ExportCsv(List<CarRecord> carCatalogRecords)
        {
            var sb = new StringBuilder();

            foreach (var carCatalogRecord in carCatalogRecords)
            {
                // Group names are joined with commas: groups A and B give "A,B" once the trailing
                // comma is trimmed, and no groups give an empty field.
                var groupsName = carCatalogRecord.Groups.Aggregate(string.Empty, (current, carCatalogGroup) => current + carCatalogGroup.Name + ",");
                groupsName = groupsName.TrimEnd(new[] { ',' });

                // Whitespace is removed and letters are uppercased, so "ab 123 c" becomes
                // "AB123C".
                var licencePlateNumber = new string(carCatalogRecord.LicensePlateNumber.Where(c => !Char.IsWhiteSpace(c)).Select(Char.ToUpperInvariant).ToArray());
                // The constant empty fields keep the columns at indices 1 and 5 to 7 in place.
                const string plateNumberType = "";

                const string regionCode = "";
                const string propertyFormType = "";
                const string propertyKind = "";

                var strToExport =
                $"{licencePlateNumber};" +
                $"{plateNumberType};" +
                $"{CsvField(carCatalogRecord.CarOwnerSecondName)};" +
                $"{CsvField(carCatalogRecord.CarOwnerFirstName)};" +
                $"{CsvField(carCatalogRecord.CarOwnerThirdName)};" +
                $"{regionCode};" +
                $"{propertyFormType};" +
                $"{propertyKind};" +
                $"{CsvField(carCatalogRecord.AdditionalInfo)};" +
                $"{CsvField(carCatalogRecord.CarModel)};" +
                $"{CsvField(carCatalogRecord.CarColor)};" +
                $"{groupsName};";

                sb.AppendLine(strToExport);
            }

            return sb.ToString();
        }

        // Separators and line breaks inside a value are replaced by spaces so that every record
        // stays on one line with the same number of fields.
        private static string CsvField(object value)
        {
            // A null value gives null, which the interpolation writes as an empty field.
            return value?.ToString()?.Replace(';', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
