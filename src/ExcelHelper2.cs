using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.UserModel.Charts;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace EvlaRel
{
    /// <summary>
    /// Writes each DataTable of a DataSet to its own sheet of an .xlsx (XSSF) or any other, .xls
    /// (HSSF), workbook, chosen by the file extension; an existing file is read first and kept.
    /// A table with an "Index" column is a record table: the header goes in row 0 and each record
    /// in the row equal to its Index, so records from earlier calls stay and a repeated Index
    /// overwrites its own row. Any other table is a snapshot: its sheet is cleared and rewritten.
    /// With the add-bar flag set, the sheet of the last table in an .xlsx file gets a bar chart of
    /// that table (column 0 as categories, column 1 as values) unless it already has a chart.
    /// </summary>
    public class ExcelHelper2 : ExcelHelper
    {
        private bool m_bAddBar;
        private bool m_bIsClosed;

        /// <summary>
        /// Remembers the workbook file; nothing is opened until DataSetToExcel.
        /// </summary>
        public ExcelHelper2(string strFileName) : base(strFileName)
        {
        }

        /// <summary>
        /// Sets whether DataSetToExcel adds a bar chart of the last table (.xlsx only).
        /// </summary>
        public void SetAddBarFlag(bool bAddBar)
        {
            m_bAddBar = bAddBar;
        }

        /// <summary>
        /// Sets whether DataSetToExcel releases the file right after writing; otherwise the
        /// workbook and stream stay open until Dispose.
        /// </summary>
        public void SetIsClosed(bool bIsClosed)
        {
            m_bIsClosed = bIsClosed;
        }

        /// <summary>
        /// Writes table i of ds to sheet strSheetNames[i] (null gives Sheet1, Sheet2, ...) by the
        /// rules in the class summary and saves the file. Errors are thrown to the caller.
        /// </summary>
        public void DataSetToExcel(DataSet ds, string[] strSheetNames)
        {
            Close();
            m_workbook = OpenWorkbook(m_strFileName, true);
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable data = ds.Tables[i];
                string strSheetName = (strSheetNames != null) ? strSheetNames[i] : "Sheet" + (i + 1);
                ISheet sheet = m_workbook.GetSheet(strSheetName) ?? m_workbook.CreateSheet(strSheetName);
                bool bIsRecord = data.Columns.Contains("Index");
                if (!bIsRecord)
                {
                    for (int iRow = sheet.LastRowNum; iRow >= 0; iRow--)
                    {
                        IRow oldRow = sheet.GetRow(iRow);
                        if (oldRow != null)
                            sheet.RemoveRow(oldRow);
                    }
                }
                IRow header = sheet.CreateRow(0);
                for (int j = 0; j < data.Columns.Count; j++)
                {
                    header.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                }
                for (int k = 0; k < data.Rows.Count; k++)
                {
                    DataRow dr = data.Rows[k];
                    int iRowNum = bIsRecord ? int.Parse(dr["Index"].ToString()) : k + 1;
                    IRow row = sheet.CreateRow(iRowNum);
                    for (int j = 0; j < data.Columns.Count; j++)
                    {
                        SetCellText(row.CreateCell(j), dr[j].ToString());
                    }
                }
                if (m_bAddBar && i == ds.Tables.Count - 1 && sheet is XSSFSheet && data.Rows.Count > 0)
                {
                    AddBarChart((XSSFSheet)sheet, data.Rows.Count);
                }
            }
            m_fileStream = new FileStream(m_strFileName, FileMode.Create, FileAccess.Write);
            m_workbook.Write(m_fileStream, true);
            m_fileStream.Flush();
            if (m_bIsClosed)
            {
                Close();
            }
        }

        /// <summary>
        /// Adds a bar chart of rows 1 to iDataRows (column 0 as categories, column 1 as values)
        /// right of the data. A chart already on the sheet is kept and no second one is added:
        /// the histogram has the same rows on every call of a run, so the old chart still covers
        /// them. (NPOI's RemoveChart fails on a chart read back from a file.)
        /// </summary>
        private static void AddBarChart(XSSFSheet sheet, int iDataRows)
        {
            XSSFDrawing drawing = (XSSFDrawing)sheet.CreateDrawingPatriarch();
            if (drawing.GetCharts().Count > 0)
                return;
            IClientAnchor anchor = drawing.CreateAnchor(0, 0, 0, 0, 3, 0, 13, 20);
            IChart chart = drawing.CreateChart(anchor);
            IChartAxis bottomAxis = chart.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom);
            IValueAxis leftAxis = chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left);
            leftAxis.Crosses = AxisCrosses.AutoZero;
            IChartDataSource<double> xs = DataSources.FromNumericCellRange(sheet, new CellRangeAddress(1, iDataRows, 0, 0));
            IChartDataSource<double> ys = DataSources.FromNumericCellRange(sheet, new CellRangeAddress(1, iDataRows, 1, 1));
            // Column chart data is NPOI's bar chart with vertical bars (barDir col), like the
            // program's on-screen histogram.
            IColumnChartData<double, double> barData = chart.ChartDataFactory.CreateColumnChartData<double, double>();
            barData.AddSeries(xs, ys).SetTitle(sheet.GetRow(0).GetCell(1).StringCellValue);
            chart.Plot(barData, bottomAxis, leftAxis);
        }
    }
}
