/*
 * Runs for every page that uses this master. An authenticated user who is in neither the Admin nor
 * the StoreManager role is sent to the access-denied page. For everyone else, the main menu item
 * that matches the request path is marked selected.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace EasyTrackerSolution
{
    public partial class SiteMaster : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Anonymous users pass this check; Response.Redirect(string) ends the response, so the
            // menu code below never runs for redirected users.
            if (HttpContext.Current.User.Identity.IsAuthenticated 
                && !Roles.IsUserInRole("Admin") 
                && !Roles.IsUserInRole("StoreManager"))
            {
                Response.Redirect("~/AccessDenied.aspx");
            }
            
            string path = Request.Path;
            // The cases are exact, case-sensitive matches against Request.Path, and the item
            // indexes depend on the menu's order. "/" and "/Default.aspx" both select item 0; any
            // other path selects nothing.
            switch (path)
            {
                case "/":
                case "/Default.aspx":
                    this.menu_main.Items[0].Selected = true;
                    break;
                case "/View-Employee.aspx":
                    this.menu_main.Items[1].Selected = true;
                    break;
                case "/View-Store.aspx":
                    this.menu_main.Items[2].Selected = true;
                    break;
                case "/Manage.aspx":
                    this.menu_main.Items[3].Selected = true;
                    break;
                default:
                    break;
            }

        }
    }
}
