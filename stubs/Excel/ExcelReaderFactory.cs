// Stand-in for the ExcelDataReader 2.x factory of the same name (that version is not served):
// the .xlsx is read by EPPlus, one DataTable per worksheet named after the sheet.
using System;
using System.Data;
using System.IO;
using OfficeOpenXml;

namespace Excel
{
    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateOpenXmlReader(Stream stream)
        {
            return new OpenXmlReader(stream);
        }

        private class OpenXmlReader : IExcelDataReader
        {
            private ExcelPackage package;

            public OpenXmlReader(Stream stream)
            {
                package = new ExcelPackage(stream);
            }

            public bool IsFirstRowAsColumnNames { get; set; }

            public DataSet AsDataSet()
            {
                DataSet dataSet = new DataSet();
                foreach (ExcelWorksheet sheet in package.Workbook.Worksheets)
                {
                    DataTable table = dataSet.Tables.Add(sheet.Name);
                    if (sheet.Dimension == null)
                    {
                        continue;
                    }

                    int firstRow = sheet.Dimension.Start.Row, lastRow = sheet.Dimension.End.Row;
                    int columns = sheet.Dimension.End.Column;
                    for (int column = 1; column <= columns; column++)
                    {
                        object header = IsFirstRowAsColumnNames ? sheet.Cells[firstRow, column].Value : null;
                        table.Columns.Add(header == null ? "Column" + column : header.ToString(), typeof(object));
                    }

                    for (int row = IsFirstRowAsColumnNames ? firstRow + 1 : firstRow; row <= lastRow; row++)
                    {
                        DataRow dataRow = table.NewRow();
                        for (int column = 1; column <= columns; column++)
                        {
                            dataRow[column - 1] = sheet.Cells[row, column].Value ?? DBNull.Value;
                        }
                        table.Rows.Add(dataRow);
                    }
                }
                return dataSet;
            }

            public void Close()
            {
                Dispose();
            }

            public void Dispose()
            {
                if (package != null)
                {
                    package.Dispose();
                    package = null;
                }
            }
        }
    }
}
