// Stand-in for the ExcelDataReader 2.x interface of the same name (that version is not served):
// only the members the pages call.
using System;
using System.Data;

namespace Excel
{
    public interface IExcelDataReader : IDisposable
    {
        bool IsFirstRowAsColumnNames { get; set; }

        DataSet AsDataSet();

        void Close();
    }
}
