using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace PlateRecognition.Client.Report.Export
{
    /// <summary>
    /// Writes export rows as CSV (";" between fields) or as an Excel sheet: a header of the property names, then a
    /// row an object; the short format keeps the time and the plate (missing from the repository, written from its
    /// caller, ReportExport).
    /// </summary>
    internal class AutoVPRSExportCsvAndXls<T> where T : class
    {
        private static readonly string[] ShortProperties = { "TimeUtc", "PlateText" };
        private readonly List<T> _objects;
        private readonly bool _isShortFormat;
        private readonly bool _exportInBackwardOrder;

        public AutoVPRSExportCsvAndXls(List<T> objects, bool isShortFormat, bool exportInBackwardOrder)
        {
            _objects = objects ?? new List<T>();
            _isShortFormat = isShortFormat;
            _exportInBackwardOrder = exportInBackwardOrder;
        }

        private PropertyInfo[] Properties => typeof(T).GetProperties()
            .Where(p => !_isShortFormat || ShortProperties.Contains(p.Name)).ToArray();

        private IEnumerable<T> Rows => _exportInBackwardOrder ? Enumerable.Reverse(_objects) : _objects;

        /// <summary>Times go out in local time.</summary>
        private static string Text(object value) =>
            value is DateTime time ? time.ToLocalTime().ToString() : Convert.ToString(value) ?? string.Empty;

        public string ExportCsv()
        {
            var properties = Properties;
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(";", properties.Select(p => p.Name)));
            foreach (var row in Rows)
                csv.AppendLine(string.Join(";", properties.Select(p => Text(p.GetValue(row, null)).Replace(";", ","))));
            return csv.ToString();
        }

        public void ExportCsvToFile(string path) => File.WriteAllText(path, ExportCsv(), Encoding.UTF8);

        public void ExportXlsToFile(string path)
        {
            var properties = Properties;
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet(Localization.Strings.AutoVPRSPlugin.ExportControlMain.Sheet);
            var header = sheet.CreateRow(0);
            for (int i = 0; i < properties.Length; i++)
                header.CreateCell(i).SetCellValue(properties[i].Name);
            int rowIndex = 1;
            foreach (var row in Rows)
            {
                var line = sheet.CreateRow(rowIndex++);
                for (int i = 0; i < properties.Length; i++)
                {
                    var value = properties[i].GetValue(row, null);
                    var cell = line.CreateCell(i);
                    if (value is double number)
                        cell.SetCellValue(number);
                    else
                        cell.SetCellValue(Text(value));
                }
            }
            using (var file = new FileStream(path, FileMode.Create))
                workbook.Write(file);
        }
    }
}
