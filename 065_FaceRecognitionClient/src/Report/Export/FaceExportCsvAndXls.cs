/*
 * Turns a list of objects of any class into a spreadsheet workbook or semicolon-separated text,
 * with one row per object and one column per public property that IsIncludeProperty accepts.
 * Columns come from reflection over T's public properties, in the order GetProperties returns
 * them. For FaceExportResult only TimeUtc is kept in short format, and the group, name, extra-info
 * and channel properties are added in full format; GetRussianPropertyName maps those to localized
 * header strings. Both exports can reverse the row order and convert DateTime values to local
 * time. The file helpers write this output: the workbook and the headered CSV replace the file,
 * and the other CSV overload appends rows without a header.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Localization;

namespace FaceRecognition.Client.Report.Export
{
    internal class FaceExportCsvAndXls<T> where T : class
    {
        /// <summary>
        /// Список объектов для Экспорта.
        /// </summary>
        public List<T> Objects;

        /// <summary>
        /// Only changes the columns when T is FaceExportResult: when true, just the time column is
        /// kept.
        /// </summary>
        private readonly bool _isShortFormat;

        /// <summary>
        /// When true, rows are written from the last object to the first; Objects itself keeps its
        /// order.
        /// </summary>
        private readonly bool _exportInBackwardOrder;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objects">Список объектов для Экспорта</param>
        /// <param name="isShortFormat">Укороченный формат.</param>
        public FaceExportCsvAndXls(List<T> objects, bool isShortFormat, bool exportInBackwardOrder)
        {
            Objects = objects;
            _isShortFormat = isShortFormat;
            _exportInBackwardOrder = exportInBackwardOrder;
        }

        /// <summary>
        /// Экспорт в excel.
        /// </summary>
        /// <param name="includeHeaderLine">Добавить строку с названиями полей.</param>
        /// <returns>Экземпляр HSSFWorkbook.</returns>
        public HSSFWorkbook ExportXls(bool includeHeaderLine)
        {
            var hssfWorkbook = new HSSFWorkbook();
            ISheet sheet = hssfWorkbook.CreateSheet(Strings.FaceRecognitionPlugin.Export);

            int rowIndex = 0;
            int columnIndex;

            // The header loop and the data loop walk this same list through the same filter, so
            // each header stays above its values.
            IList<PropertyInfo> properties = typeof(T).GetProperties();
            if (includeHeaderLine)
            {
                IRow headerRow = sheet.CreateRow(rowIndex);

                // Counts only accepted properties, so skipped ones leave no empty column.
                columnIndex = 0;
                foreach (PropertyInfo p in properties)
                {
                    if (!IsIncludeProperty(p.Name))
                    {
                        continue;
                    }

                    headerRow.CreateCell(columnIndex).SetCellValue(GetRussianPropertyName(p.Name));
                    columnIndex++;
                }
                rowIndex++;
            }


            // The explicit type argument selects LINQ's Enumerable.Reverse, which yields a new
            // sequence, rather than List.Reverse, which would reorder Objects in place.
            IEnumerable<T> dataItems = _exportInBackwardOrder ? Objects.Reverse<T>() : Objects;

            foreach (T o in dataItems)
            {
                IRow dataRow = sheet.CreateRow(rowIndex);

                columnIndex = 0;

                foreach (PropertyInfo p in properties)
                {
                    if (!IsIncludeProperty(p.Name))
                    {
                        continue;
                    }

                    ICell c = dataRow.CreateCell(columnIndex);
                    object value = p.GetValue(o, null);
                    // DateTime values are converted to local time and stored as text in the
                    // current culture's format, not as spreadsheet dates.
                    if (value is DateTime)
                    {
                        DateTime time = (DateTime)value;
                        time = time.ToLocalTime();
                        c.SetCellValue(time.ToString());
                    }
                    else if (value is double || value is float)
                    {
                        c.SetCellType(CellType.Numeric);
                        c.SetCellValue(Convert.ToDouble(value));
                    }
                    else
                    {
                        c.SetCellValue(value != null ? value.ToString() : null);
                    }

                    columnIndex++;
                }

                rowIndex++;
            }

            return hssfWorkbook;
        }

        public void ExportXlsToFile(string path)
        {
            HSSFWorkbook hssfWorkbook = ExportXls(true);

            // FileMode.Create truncates an existing file, so the workbook replaces earlier
            // content.
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                hssfWorkbook.Write(file);
            }
        }

        /// <summary>
        /// Включить ли поле в экспорт.
        /// </summary>
        /// <param name="propertyName">Имя поля.</param>
        public bool IsIncludeProperty(string propertyName)
        {
            if (typeof(T) == typeof(FaceExportResult))
            {
                var shortProperies = new List<string>()
                {
                    "TimeUtc",
                };
                var fullProperies = new List<string>()
                {
                    "Groups",
                    "LastName",
                    "FirstName",
                    "Patronymic",
                    "AdditionalInfo",
                    "Channels"
                };

                if (shortProperies.Contains(propertyName))
                {
                    return true;
                }

                if (!_isShortFormat && fullProperies.Contains(propertyName))
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks the name up in a key list and returns the string at the same index in the matching
        /// localized list, so each key list and its localized list must keep the same order. For
        /// example "FirstName" is at index 2 of process and maps to rusProcess[2], the localized
        /// first-name string; unmatched names, and full-format names in short format, come back
        /// unchanged.
        /// </summary>
        public string GetRussianPropertyName(string propertyName)
        {
            if (typeof(T) == typeof(FaceExportResult))
            {
                var articles = new List<string>()
                {
                    "TimeUtc",
                };
                var process = new List<string>()
                {
                    "Groups",
                    "LastName",
                    "FirstName",
                    "Patronymic",
                    "AdditionalInfo",
                    "Channels"
                };
                var rusArticles = new List<string>()
                {
                    Strings.FaceRecognitionPlugin.Time
                };
                var rusProcess = new List<string>()
                {
                    Strings.FaceRecognitionPlugin.Groups,
                    Strings.FaceRecognitionPlugin.lastName,
                    Strings.FaceRecognitionPlugin.firstName,
                    Strings.FaceRecognitionPlugin.patronymic,
                    Strings.FaceRecognitionPlugin.additionalInfo,
                    Strings.FaceRecognitionPlugin.Channels
                };

                if (articles.Contains(propertyName))
                {
                    return rusArticles[articles.IndexOf(propertyName)];
                }

                if (!_isShortFormat && process.Contains(propertyName))
                {
                    return rusProcess[process.IndexOf(propertyName)];
                }

                return propertyName;
            }

            return propertyName;
        }

        /// <summary>
        /// Values are separated by ';'; each row is built with a trailing ';' that is then replaced
        /// by a line break.
        /// </summary>
        public string ExportCsv(bool includeHeaderLine = true)
        {
            StringBuilder csvData = new StringBuilder();

            IList<PropertyInfo> properties = typeof(T).GetProperties();
            if (includeHeaderLine)
            {
                foreach (PropertyInfo p in properties)
                {
                    if (IsIncludeProperty(p.Name))
                    {
                        csvData.Append(GetRussianPropertyName(p.Name)).Append(";");
                    }
                }

                // Заменяем последний ";" на перевод строки
                csvData.Remove(csvData.Length - 1, 1).AppendLine();
            }

            IEnumerable<T> dataItems = _exportInBackwardOrder ? Objects.Reverse<T>() : Objects;

            foreach (T o in dataItems)
            {
                foreach (PropertyInfo p in properties)
                {
                    if (IsIncludeProperty(p.Name))
                    {
                        csvData.Append(MakeValueCsvFriendly(p.GetValue(o, null))).Append(";");
                    }
                }

                // Заменяем последний ";" на перевод строки
                csvData.Remove(csvData.Length - 1, 1).AppendLine();
            }

            return csvData.ToString();
        }

        /// <summary>
        /// FileMode.Append creates the file if needed and writes after any existing content; rows
        /// go without a header so repeated calls extend one table. FileShare.Read lets other
        /// readers open the file meanwhile. Any exception is swallowed and reported as false.
        /// </summary>
        public bool ExportCsvToFile(string path, bool append)
        {
            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read);
                sw = new StreamWriter(fs, Encoding.UTF8);

                sw.Write(ExportCsv(false));

                sw.Flush();
                fs.Dispose();
                sw.Dispose();
            }
            catch (Exception)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }

                if (sw != null)
                {
                    sw.Dispose();
                }

                return false;
            }

            return true;
        }

        public void ExportCsvToFile(string path)
        {
            // Writes the header row and replaces any existing file.
            File.WriteAllText(path, ExportCsv(), Encoding.UTF8);
        }

        public byte[] ExportCsvToBytes()
        {
            // Encoding.GetBytes adds no byte-order mark, unlike File.WriteAllText with
            // Encoding.UTF8.
            return Encoding.UTF8.GetBytes(ExportCsv());
        }

        /// <summary>
        /// Null values become empty fields. DateTime values use a fixed local-time format with
        /// underscores and dots, which contains none of the characters that trigger quoting below.
        /// </summary>
        private string MakeValueCsvFriendly(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (value is Nullable && ((INullable)value).IsNull)
            {
                return string.Empty;
            }

            if (value is DateTime)
            {
                DateTime time = (DateTime)value;
                time = time.ToLocalTime();
                return time.ToString("dd_MM_yyyy HH.mm.ss.fff");
            }

            string output = value.ToString();

            // A comma, semicolon or quote wraps the value in quotes and doubles inner quotes: He
            // said "hi"; becomes "He said ""hi"";".
            if (output.Contains(",") || output.Contains(";") || output.Contains("\""))
            {
                output = '"' + output.Replace("\"", "\"\"") + '"';
            }

            return output;
        }
    }
}
