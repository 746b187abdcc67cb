/*
 * Prepares the employee view on first load: binds the employee drop-down, selects its first entry,
 * then lets a numeric EmployeeId query-string value that matches an item override that choice and
 * trigger a client-side search. Postbacks skip all of this.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EasyTrackerSolution
{
    public class ViewEmployee : System.Web.UI.Page
    {
        protected ScriptManager scriptManager;
        protected DropDownList ddl_Employee;
        protected UpdatePanel upd_tasks;
        protected GridView gv_UserTask;
        protected ObjectDataSource ds_Employee;
        protected ObjectDataSource ds_Photo;
        protected ObjectDataSource ds_UserTask;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on first load keeps the selection the user posted back.
            if (!Page.IsPostBack)
            {
                ddl_Employee.DataBind();

                if (ddl_Employee.Items.Count > 0)
                {
                    ddl_Employee.Items[0].Selected = true;
                }

                // load employee if querystring parameter exists.
                int employeeId = 0;
                if (int.TryParse(Request.QueryString["EmployeeId"], out employeeId))
                {
                    if (ddl_Employee.Items.FindByValue(employeeId.ToString()) != null)
                    {
                        // Clearing first matters because a DropDownList with two selected items
                        // throws when rendered.
                        ddl_Employee.ClearSelection();
                        ddl_Employee.Items.FindByValue(employeeId.ToString()).Selected = true;

                        // The startup script clicks btnSearch once the page loads, after the
                        // matching employee is selected.
                        ScriptManager.RegisterStartupScript(this, this.Page.GetType(), "ShowEmployee", "(function(){ $('#btnSearch').click(); })($);", true);
                    }
                }
            }
        }
    }
}
