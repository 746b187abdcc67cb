/*
 * Shows one employee's tasks for a date range and exports a check-in report for that employee as
 * an Excel file. The range lives in two hidden fields. When either field is empty or unparsable,
 * both the task list and the report fall back to five days before today through today. Both also
 * add one day to the end date, so the whole end day is included. The employee comes from the
 * drop-down, which the EmployeeId query value can preset.
 */
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Repository;
using EasyTrackerDomainModel.DataAccessLayer.Service;
using EasyTrackerDomainModel.DataAccessLayer.ValueObject;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EasyTrackerSolution
{
    public partial class View_Employee_Leaflet : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                ddl_Employee.DataBind();

                // The first employee is preselected, so a non-empty list always has a selection.
                if (ddl_Employee.Items.Count > 0)
                {
                    ddl_Employee.Items[0].Selected = true;
                }

                int id;
                if (int.TryParse(Request.QueryString["EmployeeId"], out id))
                {
                    // An EmployeeId that is not in the list is ignored. A match is selected, and a
                    // startup script clicks the search button so that employee's data loads right
                    // away.
                    if (ddl_Employee.Items.FindByValue(id.ToString()) != null)
                    {
                        ddl_Employee.ClearSelection();
                        ddl_Employee.Items.FindByValue(id.ToString()).Selected = true;
                        ScriptManager.RegisterStartupScript(this, this.Page.GetType(), "ShowEmployee", "(function(){ $('#btnSearch').click(); })($);", true);
                    }
                }
            }
        }
        protected void gv_UserTask_DataBound(object sender, EventArgs e)
        {
            // Registered again after each grid bind, this script clicks the search button and then
            // calls bindStoresPopup in the browser.
            ScriptManager.RegisterStartupScript(this, this.Page.GetType(), "BindStorePopup", "(function(){ $('#btnSearch').click();  bindStoresPopup(); })($);", true);
        }
        protected void btn_DownloadReport_Click(object sender, EventArgs e)
        {
            int userId = Convert.ToInt32(ddl_Employee.SelectedValue);
            // Without chosen dates the report covers the same days as the task list.
            DateTime from;
            if (!DateTime.TryParse(hf_txtDateFrom.Value, out from))
            {
                from = DateTime.Now.Date.AddDays(-5);
            }

            DateTime to;
            if (!DateTime.TryParse(hf_txtDateTo.Value, out to))
            {
                to = DateTime.Now.Date;
            }

            // For example, with from on the 1st and to on the 3rd, the queries end at the start of
            // the 4th and so cover three whole days.
            IEnumerable<UpdateStream> userCheckIns = CheckInLogic.FetchTaskCheckInByUserId(userId, from, to.AddDays(1));
            IEnumerable<CheckInReportItemByUser> checkInStatByUser = CheckInLogic.FetchCheckInsStatByUserId(userId, from, to.AddDays(1));
            User currentUser = RepositoryHelper.FetchEmployee(Application).Fetch(userId);

            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("员工踩点统计");

                worksheet.Cells["A1"].Value = string.Format("员工 {0} ： {1:yyyy-MM-dd} 至 {2:yyyy-MM-dd} 工作统计报表 ", currentUser.FullName, from, to);

                // The header rows fill row 3 and the statistics start at row 4. LoadFromCollection
                // is told not to print headers, so column titles come only from GetReportHeader
                // and must match the order of the five fields below.
                worksheet.Cells["A3"].LoadFromArrays(CheckInReportItemByUser.GetReportHeader());

                worksheet.Cells["A4"].LoadFromCollection(checkInStatByUser.Select(i => new
                {
                    店铺名称 = i.StoreName,
                     所属连锁 = i.ChainStoreName,
                     照片数 = i.PhotoCount,
                     踩点数 = i.StoreCheckInCount,
                      任务数 = i.TaskCheckInCount
                }), false);
                Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                Response.AddHeader("content-disposition", "attachment;  filename=店铺导出.xlsx");
                Response.BinaryWrite(excelPackage.GetAsByteArray());
                // Response.End ends the request right after the workbook bytes, so no page markup
                // is appended.
                Response.End();
             }
            
        }

        protected void ds_UserTask_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            DateTime from;
            if (!DateTime.TryParse(hf_txtDateFrom.Value, out from))
            {
                from = DateTime.Now.Date.AddDays(-5);
            }

            DateTime to;
            if (!DateTime.TryParse(hf_txtDateTo.Value, out to))
            {
                to = DateTime.Now.Date;
            }

            // Dates are passed as short date strings in the current culture, and the end date is
            // moved one day later, as in the report.
            e.InputParameters["from"] = from.ToShortDateString();
            e.InputParameters["to"] = to.AddDays(1).ToShortDateString();
        }
    }
}
