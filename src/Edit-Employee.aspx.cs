/*
 * Code-behind for the employee edit form. Cancel returns to the employee list, an update splits
 * the full name box into last and first name, and a successful update shows a message, reloads the
 * cached employee list and rebinds the form.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Common;

using EasyTrackerDomainModel.DataAccessLayer.Repository;
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Service;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerSolution
{
    public partial class Edit_Employee : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void dv_EditEmployee_ItemCommand(object sender, DetailsViewCommandEventArgs e)
        {
            if (e.CommandName == "Cancel")
            {
                Response.Redirect("Manage-Employee.aspx");
            }
        }

        

        protected void dv_EditEmployee_ItemUpdating(object sender, DetailsViewUpdateEventArgs e)
        {
            TextBox tb_Name = (TextBox)dv_EditEmployee.FindControl("tb_FullName");
            if (tb_Name != null)
            {
                // The first character becomes the last name and the rest becomes the first name;
                // for example, a three-character name gives a one-character last name and a
                // two-character first name. An empty box makes Substring throw.
                string lastName = tb_Name.Text.Substring(0, 1);
                string firstName = tb_Name.Text.Substring(1);
                e.NewValues["lastName"] = lastName;
                e.NewValues["firstName"] = firstName;
            }
        }

        protected void dv_EditEmployee_ItemUpdated(object sender, DetailsViewUpdatedEventArgs e)
        {
            if (e.Exception == null)
            {
                 messager.AlertMessage = "已更新";
                messager.AlertMessagerVisible = true;
                messager.RedirectUrl = "Manage-Employee.aspx";
                messager.RedirectButtonVisible = true;
                messager.Visible = true;

                // Reloads the employee list kept in Application state, which other pages read
                // through RepositoryHelper, so those pages see the edit.
                RepositoryHelper.LoadEmployees(System.Web.HttpContext.Current.Application);

                this.dv_EditEmployee.DataBind();
            }
        }
    }
}
