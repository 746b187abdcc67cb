/*
 * Streams a one-sheet Excel import template chosen by the "type" query value: employee, store or
 * task. Each builder uses EPPlus to put a header row at A1 and one example row at A2. It then
 * writes the package bytes to the response as an .xlsx attachment and ends the response. Any other
 * or missing type produces no download, so the page simply renders its own markup.
 */
namespace EasyTrackerSolution
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using EasyTrackerDomainModel.DataAccessLayer.ValueObject;
    using OfficeOpenXml;

    public partial class Download_Sample : Page
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected void Page_Load(object sender, EventArgs e)
        {
            string sampleType = Request.QueryString["type"];
            // String.Compare is case-sensitive here, so "Employee" matches nothing; a missing type
            // is null, which compares below every string and also matches nothing.
            if (String.Compare(sampleType, "employee") == 0)
            {
                DownloadEmployeeSample();
            }
            else if(String.Compare(sampleType, "store") == 0)
            {
                DownloadStoreSample();
            }
            else if (String.Compare(sampleType, "task") == 0)
            {
                DownloadTaskSample();
            }
        }

        private void DownloadEmployeeSample()
        {
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("员工资料");
                ExcelRange headerRange = worksheet.Cells["A1"];
                // The employee header is written inline, while the store and task sheets take
                // theirs from their report item classes.
                headerRange.LoadFromArrays(new List<String[]>() { new string[] { "设备号", "员工名称", "登录名" } });
                ExcelRange headerContent = worksheet.Cells["A2"];
                headerContent.LoadFromArrays(new List<String[]>() { new string[] { "1000000000000001", "李某某", "li.moumou" } });
                
                // The OpenXML spreadsheet content type plus an attachment disposition makes the
                // browser save the bytes as an .xlsx file under the given name.
                Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                Response.AddHeader("content-disposition", "attachment;  filename=员工导入示例.xlsx");
                Response.BinaryWrite(excelPackage.GetAsByteArray());
                // Response.End stops the page pipeline right after the bytes, so no page markup is
                // appended to the file; it does this by throwing ThreadAbortException, and the
                // using block still disposes the package.
                Response.End();
            }
        }

        private void DownloadStoreSample()
        {
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("店铺资料");
                // The header comes from StoreReportItem, the same one the store export on
                // Manage_Store writes, so the template and the export share their columns; the
                // example row supplies eight values.
                worksheet.Cells["A1"].LoadFromArrays(StoreReportItem.GetReportHeader());
                worksheet.Cells["A2"].LoadFromArrays(new List<String[]>()
                {
                    new string[] { "物美", "1288", "SG-HM-TJ11", "天津杨柳青店", "天津市西青区杨柳青镇新华道与青远路交口", "39.1376,117.002", "2200000000", "张某某" }
                });

                Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                Response.AddHeader("content-disposition", "attachment;  filename=店铺导入示例.xlsx");
                Response.BinaryWrite(excelPackage.GetAsByteArray());
                Response.End();
            }
        }

        private void DownloadTaskSample()
        {
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("布置任务");
                // Same pattern as the store sheet, with the header from TaskReportItem and a
                // four-value example row.
                worksheet.Cells["A1"].LoadFromArrays(TaskReportItem.GetReportHeader());
                worksheet.Cells["A2"].LoadFromArrays(new List<String[]>()
                {
                    new string[] { "李某某", "物美", "木樨园店", "拍照" }
                });

                Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                Response.AddHeader("content-disposition", "attachment;  filename=任务导入示例.xlsx");
                Response.BinaryWrite(excelPackage.GetAsByteArray());
                Response.End();
            }
        }
    }
}
