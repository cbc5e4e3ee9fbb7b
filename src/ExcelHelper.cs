using System;
using System.Data;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace EvlaRel
{
    /// <summary>
    /// Writes a DataTable to one sheet of an .xlsx (XSSF) or any other, .xls (HSSF), workbook,
    /// chosen by the file extension. In append mode the rows already in the file are kept and the
    /// new rows go after the last used row; the header row goes only into an empty sheet.
    /// </summary>
    public class ExcelHelper : IDisposable
    {
        protected string m_strFileName;
        protected IWorkbook m_workbook;
        protected FileStream m_fileStream;

        /// <summary>
        /// Remembers the workbook file; nothing is opened until DataTableToExcel.
        /// </summary>
        public ExcelHelper(string strFileName)
        {
            m_strFileName = strFileName;
        }

        /// <summary>
        /// Writes the rows of data to the sheet strSheetName and saves the file. Numeric text is
        /// written as a number, other text as text. Returns the number of rows written, header
        /// included, or -1 on error; the error is logged, not thrown.
        /// </summary>
        /// <param name="data">Rows to write.</param>
        /// <param name="iStartCol">Column (0-based) of the first cell of each row.</param>
        /// <param name="iStartRow">First data row (0-based) of an empty sheet; the header goes in
        /// the row above, so it must be at least 1 when bIsColumnWritten is true.</param>
        /// <param name="strSheetName">Sheet to write; created when missing.</param>
        /// <param name="bIsColumnWritten">Writes the column names as a header row into an empty
        /// sheet.</param>
        /// <param name="bIsAppend">Keeps an existing file and adds the rows after its last used
        /// row; false starts a new workbook that replaces the file.</param>
        public int DataTableToExcel(DataTable data, int iStartCol, int iStartRow, string strSheetName, bool bIsColumnWritten, bool bIsAppend)
        {
            int iCount = 0;
            try
            {
                m_workbook = OpenWorkbook(m_strFileName, bIsAppend);
                ISheet sheet = m_workbook.GetSheet(strSheetName) ?? m_workbook.CreateSheet(strSheetName);
                int iRow = iStartRow;
                if (sheet.PhysicalNumberOfRows > 0)
                {
                    iRow = Math.Max(sheet.LastRowNum + 1, iStartRow);
                }
                else if (bIsColumnWritten)
                {
                    IRow header = sheet.CreateRow(iStartRow - 1);
                    for (int j = 0; j < data.Columns.Count; j++)
                    {
                        header.CreateCell(iStartCol + j).SetCellValue(data.Columns[j].ColumnName);
                    }
                    iCount++;
                }
                foreach (DataRow dr in data.Rows)
                {
                    IRow row = sheet.CreateRow(iRow++);
                    for (int j = 0; j < data.Columns.Count; j++)
                    {
                        SetCellText(row.CreateCell(iStartCol + j), dr[j].ToString());
                    }
                    iCount++;
                }
                m_fileStream = new FileStream(m_strFileName, FileMode.Create, FileAccess.Write);
                m_workbook.Write(m_fileStream, false);
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                iCount = -1;
            }
            finally
            {
                Close();
            }
            return iCount;
        }

        /// <summary>
        /// Releases the workbook and the file stream if still open.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Reads the existing file when bKeepExisting is set and the file exists, otherwise
        /// starts an empty workbook; .xlsx gives XSSF, anything else HSSF. ExcelHelper2 uses it too.
        /// </summary>
        internal static IWorkbook OpenWorkbook(string strFileName, bool bKeepExisting)
        {
            bool bIsXlsx = string.Equals(Path.GetExtension(strFileName), ".xlsx", StringComparison.OrdinalIgnoreCase);
            if (bKeepExisting && File.Exists(strFileName))
            {
                using (FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
                {
                    if (bIsXlsx)
                        return new XSSFWorkbook(fs);
                    return new HSSFWorkbook(fs);
                }
            }
            if (bIsXlsx)
                return new XSSFWorkbook();
            return new HSSFWorkbook();
        }

        /// <summary>
        /// Writes text that parses as a double (current culture, as the DataTable formatted it)
        /// as a number, anything else as text. ExcelHelper2 uses it too.
        /// </summary>
        internal static void SetCellText(ICell cell, string strText)
        {
            double dValue;
            if (double.TryParse(strText, NumberStyles.Float, CultureInfo.CurrentCulture, out dValue))
                cell.SetCellValue(dValue);
            else
                cell.SetCellValue(strText);
        }

        /// <summary>
        /// Closes the file stream and the workbook. ExcelHelper2 uses it too.
        /// </summary>
        protected void Close()
        {
            if (m_fileStream != null)
            {
                m_fileStream.Close();
                m_fileStream = null;
            }
            if (m_workbook != null)
            {
                m_workbook.Close();
                m_workbook = null;
            }
        }
    }
}
