/*
 * Lists, searches, edits, deletes, imports and exports employees through a grid bound to an object
 * data source. Search and reset store the data source's select method, parameter name and value in
 * view state, then share one routine that rebuilds the select parameters, runs the select and
 * rebinds the grid. Deletion and Excel import go through the employee repository kept in
 * application state. After that they call RepositoryHelper.LoadEmployees before rebinding. Export
 * turns the rows the data source currently selects into an xlsx workbook written straight to the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Excel;
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Service;
using OfficeOpenXml;

namespace EasyTrackerSolution
{
    public partial class Manage_Employee : Page
    {
        /// <summary>
        /// On a postback whose __EVENTTARGET equals the string InsertUser, the grid is rebound so
        /// it reflects what that postback changed; other postbacks leave binding to the grid and
        /// the handlers below.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Page.IsPostBack)
            {
                String eventTarget = Request["__EVENTTARGET"].ToString();
                if (String.Compare(eventTarget, "InsertUser") == 0)
                {
                    gv_Employee.DataBind();
                }
            }
        }

        /// <summary>
        /// Keeps the bottom pager row shown even when the grid has hidden it, as it does when all
        /// rows fit on one page, so the pager area stays on screen.
        /// </summary>
        protected void gv_Employee_PreRender(object sender, EventArgs e)
        {
            GridViewRow bottomPagerRow = gv_Employee.BottomPagerRow;
            if (bottomPagerRow != null && !bottomPagerRow.Visible)
                bottomPagerRow.Visible = true;
        }

        protected void gv_Employee_RowCommand(Object sender,
                                              GridViewCommandEventArgs e)
        {
            // The command argument carries the user id; the record is fetched and hard-deleted.
            // The application-wide employee list is then reloaded before rebinding, so later
            // readers of that list no longer see the employee.
            if (e.CommandName == "hardDelete")
            {
                int userId = Convert.ToInt32(e.CommandArgument);

                UserRepository EmployeeRepo =
                    RepositoryHelper.FetchEmployee(HttpContext.Current.Application);
                StoreRepository StoreRepo =
                    RepositoryHelper.FetchStore(HttpContext.Current.Application);

                User employee = EmployeeRepo.Fetch(userId);
                EmployeeRepo.HardDelete(employee);
                RepositoryHelper.LoadEmployees(HttpContext.Current.Application);

                gv_Employee.DataBind();
            }
        }

        /// <summary>
        /// Appends a browser confirm dialog to the delete link of each data row; choosing cancel
        /// makes the script return false, which stops the postback so nothing is deleted.
        /// </summary>
        protected void gv_Employee_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton LinkButtonDelete =
                  e.Row.FindControl("btn_HardDeleteUser")
                    as LinkButton;
                if (LinkButtonDelete != null)
                {
                    LinkButtonDelete.OnClientClick +=
                      "return  confirm('确定要删除这个员工吗?')";
                }
            }
        }

        #region RowDataBound

        /// <summary>
        /// Only a row in edit mode has the status drop-down. Its selection comes from the bound
        /// User's UserStatusId, converted to int and then to string; for example, an id of 2
        /// selects the item whose value is "2".
        /// </summary>
        protected void gv_Employee_RowDataBound(object sender,
                                                    GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow
                      && (e.Row.RowState & DataControlRowState.Edit)
                              == DataControlRowState.Edit)
            {
                DropDownList ddlActive =
                           (DropDownList)e.Row.FindControl("ddl_UserStatus");
                ddlActive.SelectedValue =
                           Convert.ToInt32(
                               (e.Row.DataItem
                                   as User).UserStatusId).ToString();
            }
        }

        #endregion

        /// <summary>
        /// The selected item's value is the page size, so a value of "20" shows twenty rows per
        /// page; rebinding applies it at once.
        /// </summary>
        protected void ddl_ItemsPerPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            gv_Employee.PageSize = Convert.ToInt32(ddl_ItemsPerPage.SelectedValue);
            gv_Employee.DataBind();
        }

        /// <summary>
        /// Copies the edited row's status choice into the default of the UpdateParameters entry
        /// UserStatusId, so the data source's update call receives it; a row without the drop-down
        /// throws instead.
        /// </summary>
        protected void gv_Employee_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            DropDownList ddlActive =
                       gv_Employee.Rows[e.RowIndex]
                           .FindControl("ddl_UserStatus")
                         as DropDownList;

            if (ddlActive == null)
            {
                throw new ApplicationException("not found");
            }

            ds_Employee.UpdateParameters["UserStatusId"].DefaultValue =
                  ddlActive.SelectedValue;
        }

        /// <summary>
        /// Shared by row editing, search and reset. It points the data source at the select method
        /// named in view state, with one parameter built from the stored name and value. It then
        /// selects and rebinds, so editing a row keeps the current filter.
        /// </summary>
        protected void gv_Employee_RowEditing(object sender, EventArgs e)
        {
            ds_Employee.SelectMethod = UserDataSourceSearchMethod;

            ds_Employee.SelectParameters.Clear();

            ds_Employee.SelectParameters.Add(UserDataSourceSearchTerm,
                UserDataSourceSearchValue);

            ds_Employee.Select();
            gv_Employee.DataBind();
        }

        /// <summary>
        /// Switches the data source to its Find method, passing the text box content as the keyword
        /// parameter, then shows the result view at index 1.
        /// </summary>
        protected void btn_SearchEmployeeClick(object sender, EventArgs e)
        {
            UserDataSourceSearchMethod = "Find";
            UserDataSourceSearchTerm = "keyword";
            UserDataSourceSearchValue = tb_SearchEmployeeName.Text;
            gv_Employee_RowEditing(sender, e);
            mv_SearchEmployee.ActiveViewIndex = 1;
        }

        /// <summary>
        /// Restores the Fetch method with a userId parameter of "0", clears the search box and
        /// returns to the search view at index 0.
        /// </summary>
        protected void btn_EmployeeResetClick(object sender, EventArgs e)
        {
            UserDataSourceSearchMethod = "Fetch";
            UserDataSourceSearchTerm = "userId";
            UserDataSourceSearchValue = "0";
            gv_Employee_RowEditing(sender, e);
            tb_SearchEmployeeName.Text = "";
            mv_SearchEmployee.ActiveViewIndex = 0;
        }

        protected void btn_UploadEmployeeFromExcel_Click(object sender, EventArgs e)
        {
            UserRepository EmployeeRepo =
                RepositoryHelper.FetchEmployee(HttpContext.Current.Application);

            IExcelDataReader Reader =
                ExcelReaderFactory.CreateOpenXmlReader(fu_UploadEmployee.PostedFile.InputStream);
            // The first worksheet row supplies the column names that the Field lookups below use.
            Reader.IsFirstRowAsColumnNames = true;
            DataSet ds = Reader.AsDataSet();
            // A workbook with a single sheet is read whatever that sheet is called. With several
            // sheets, only the sheet named here is read, and if it is absent the import stops with
            // a message.
            DataTable employeeTable = (ds.Tables.Count == 1) ? ds.Tables[0] : ds.Tables["员工资料"];
            if (employeeTable == null)
            {
                Reader.Close();
                Response.Write("找不到 员工资料");
                return;
            }

            var employees =
                from i
                in employeeTable.AsEnumerable()
                // A row without a name is no employee and is skipped.
                where !String.IsNullOrEmpty(i.Field<string>("员工名称"))
                select new User()
                           {
                               // The first character of the name becomes LastName and the rest
                               // FirstName. For example, a three-character name yields a
                               // one-character last name and a two-character first name.
                               FirstName = i.Field<string>("员工名称").Substring(1),
                               LastName = i.Field<string>("员工名称").Substring(0, 1),
                               UserName = i.Field<string>("登录名"),
                               DeviceId = i.Field<string>("设备号"),
                           };

            try
            {
                foreach (var user in employees)
                {
                    EmployeeRepo.Insert(user);

                    // A positive UserId on the user after Insert counts as success; each row
                    // writes its HTML-encoded full name and outcome to the response.
                    if (user.UserId > 0)
                    {
                        Response.Write(HttpUtility.HtmlEncode(user.FullName) + " success");
                    }
                    else
                    {
                        Response.Write(HttpUtility.HtmlEncode(user.FullName) + " failed");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves the loop, so later rows are not attempted; its message is
                // written HTML-encoded.
                Response.Write(HttpUtility.HtmlEncode(ex.Message));
            }

            Reader.Close();
            // The employee list is reloaded once after all inserts rather than per row, then the
            // grid is rebound.
            RepositoryHelper.LoadEmployees(Application);
            gv_Employee.DataBind();
        }

        protected void btn_ExportEmployees_Click(object sender, EventArgs e)
        {
            // Runs the data source's current select and keeps only User items, projecting device
            // id, full name and user name.
            var query =
                from i
                    in ds_Employee.Select().OfType<User>()
                select new { DeviceId = i.DeviceId, FullName = i.FullName, UserName = i.UserName };

            using (ExcelPackage pck = new ExcelPackage())
            {
                //Create the worksheet
                ExcelWorksheet ws = pck.Workbook.Worksheets.Add("员工资料");

                // Header texts go in row 1 and the data starts at A2 with no header row of its
                // own, so both must keep the order DeviceId, FullName, UserName.
                ws.Cells["A1"].
                    LoadFromArrays(new List<String[]> { new String[] { "设备号", "员工名称", "登录名" } });
                ws.Cells["A2"].LoadFromCollection(query, false);
                
                Response.ContentType =
                    @"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                Response.AddHeader("content-disposition",
                                   @"attachment;  filename=员工导出.xlsx");
                Response.BinaryWrite(pck.GetAsByteArray());
                // Ends the response so the workbook bytes are the whole body.
                Response.End();
            }
        }

        #region PropertyDefine

        /// <summary>
        /// The three view-state properties hold the select method, parameter name and value across
        /// postbacks. Each getter stores its default on first read, so Fetch, UserId and "0" apply
        /// until a search or reset replaces them.
        /// </summary>
        private string UserDataSourceSearchMethod
        {
            get
            {
                if (this.ViewState["UserDataSourceSearchMethod"] == null)
                {
                    this.ViewState["UserDataSourceSearchMethod"] = "Fetch";
                }
                return (String)this.ViewState["UserDataSourceSearchMethod"];
            }
            set
            {
                this.ViewState["UserDataSourceSearchMethod"] = value;
            }
        }

        private string UserDataSourceSearchTerm
        {
            get
            {
                if (this.ViewState["UserDataSourceSearchTerm"] == null)
                {
                    this.ViewState["UserDataSourceSearchTerm"] = "UserId";
                }
                return (String)this.ViewState["UserDataSourceSearchTerm"];
            }
            set
            {
                this.ViewState["UserDataSourceSearchTerm"] = value;
            }
        }

        private string UserDataSourceSearchValue
        {
            get
            {
                if (this.ViewState["UserDataSourceSearchValue"] == null)
                {
                    this.ViewState["UserDataSourceSearchValue"] = "0";
                }
                return (String)this.ViewState["UserDataSourceSearchValue"];
            }
            set
            {
                this.ViewState["UserDataSourceSearchValue"] = value;
            }
        }

        #endregion

    }
}
