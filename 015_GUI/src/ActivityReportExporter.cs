/*
 * Writes report data to an Excel workbook through EPPlus. The single sheet has a merged title row,
 * then two columns per zone listing interval starts and ends, then a totals row with each zone's
 * activity time. SaveReportToXls deletes an existing file first, so the package always starts
 * empty.
 */
using System;
using System.Linq;
using OfficeOpenXml;
using System.IO;
using System.Drawing;
using Localization;
using Strings = Localization.Strings;


class ActivityReportExporter
{
    private readonly ActivityReportData _reportData;



    /// <summary>
    /// A null report stops export with a localized ReportBuildingException.
    /// </summary>
    public ActivityReportExporter(ActivityReportData reportData)
    {
        if (reportData == null)
            throw new GUISDK.Reports.ReportBuildingException(Localization.LocalizationManager.Instance.Translate("GUI.Report.MessageNoData"));
        _reportData = reportData;
    }

    public void SaveReportToXls(string fileName)
    {
        // Without the delete, EPPlus would open the existing file as the package contents. A new
        // FileInfo is created because the old one keeps its earlier Exists state.
        FileInfo newFile = new FileInfo(fileName);
        if (newFile.Exists)
        {
            newFile.Delete();
            newFile = new FileInfo(fileName);
        }

        saveReportToXlsInternal(newFile);
    }

    private void saveReportToXlsInternal(FileInfo newFile)
    {            
        using (ExcelPackage package = new ExcelPackage(newFile))
        {
            DateTime dateTimeFrom = _reportData.DateTimeFrom;
            DateTime dateTimeTo = _reportData.DateTimeTo;
            
            ExcelWorksheet ws = package.Workbook.Worksheets.Add(Strings.Plugins.ActivityMonitoring.XLSRepWSTitle);

            // The title spans every zone column, and at least two columns even when there are no
            // zones.
            ws.Cells[1, 1, 1, Math.Max(_reportData.Zones.Count * 2, 2)].Merge = true;

            DateTime dtFrom = dateTimeFrom.ToLocalTime();
            DateTime dtTo = dateTimeTo.ToLocalTime();

            ws.Cells[1, 1].Value = Strings.Plugins.ActivityMonitoring.XLSRepHead + " " + dtFrom + " - " + dtTo;
            using (ExcelRange r = ws.Cells[1, 1, 1, Math.Max(_reportData.Zones.Count * 2, 2)])
            {
                r.Style.Font.Bold = true;
                r.Style.Font.Color.SetColor(Color.Blue);
            }

            int index = 1;

            int rowCountMax = 3;

            foreach (Guid key in _reportData.Zones.Keys)
            {
                // The zone at 1-based position index uses columns 2·index−1 and 2·index, so zone 2
                // uses columns 3 and 4. Row 2 holds its merged name, row 3 the headings, and
                // intervals start at row 4.
                ws.Cells[2, index * 2 - 1, 2, index * 2].Merge = true;
                ws.Cells[2, index * 2 - 1].Value = _reportData.Zones[key].Name;

                ws.Cells[3, index * 2 - 1].Value = Strings.Plugins.ActivityMonitoring.XLSRepActStart;
                ws.Cells[3, index * 2].Value = Strings.Plugins.ActivityMonitoring.XLSRepActEnd;

                int rowCount = 4;
                foreach (ActivityInterval t in _reportData.Zones[key].Intervals)
                {
                    ws.Cells[rowCount, index * 2 - 1].Style.Numberformat.Format = @"yyyy.mm.dd hh:mm:ss";
                    ws.Cells[rowCount, index * 2 - 1].Value = t.Start.ToLocalTime();

                    if (t.End == DateTime.MaxValue)
                    {
                        // An open interval has no end time, so its end cell holds a dash.
                        ws.Cells[rowCount, index * 2].Value = "-";
                    }
                    else
                    {
                        ws.Cells[rowCount, index * 2].Style.Numberformat.Format = @"yyyy.mm.dd hh:mm:ss";
                        ws.Cells[rowCount, index * 2].Value = t.End.ToLocalTime();
                    }
                    // rowCountMax tracks the deepest interval row over all zones so the totals sit
                    // below every column; with no intervals anywhere it stays at the header row 3
                    // and totals land in rows 4 and 5.
                    if (rowCount > rowCountMax)
                        rowCountMax = rowCount;
                    rowCount++;
                }
                index++;
            }

            index = 1;


            // The label goes one row below the deepest interval and the values two rows below,
            // under every zone's column pair.
            ws.Cells[rowCountMax + 1, 1].Value = Strings.Plugins.ActivityMonitoring.XLSRepTotal;
            foreach (Guid key in _reportData.Zones.Keys)
            {
                ws.Cells[rowCountMax + 2, index * 2 - 1].Value = Strings.Plugins.ActivityMonitoring.XLSRepActTime;
                // Open intervals are counted up to the report's end time.
                TimeSpan resSpan = _reportData.GetActivityTime(key, dateTimeFrom, dateTimeTo);
                // For example, 1 day 2 h 3 min 4 s is written as "01.02:03:04".
                ws.Cells[rowCountMax + 2, index * 2].Value = resSpan.ToString(@"dd\.hh\:mm\:ss");
                index++;                   
            }

            foreach (var wse in package.Workbook.Worksheets)
            {
                // "&A" is the Excel header code for the worksheet name.
                wse.HeaderFooter.FirstHeader.CenteredText = "&A";
                wse.Cells.AutoFitColumns(0);
            }

            package.Workbook.Properties.Title = "Activity monitor report";
            package.Workbook.Properties.Author = "LtvGorizont";
            package.Workbook.Properties.Company = "Example Company";
            package.Save();
               
        }
        
    }
    



}
