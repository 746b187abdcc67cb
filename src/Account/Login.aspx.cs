/*
 * On a first visit without an AcceptsCookies query value, sets a one-minute test cookie and
 * redirects to the cookie test page. When that page sends the browser back with AcceptsCookies=no,
 * the Messager alert asks the user to enable cookies or change browser.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EasyTrackerSolution.Account
{
    public partial class Login : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if(!Page.IsPostBack)
            {
                // No AcceptsCookies value means the cookie test has not run yet for this visit, so
                // the page sends the browser to it before showing the login form.
                if(Request.QueryString["AcceptsCookies"] == null)
                {
                    Response.Cookies["TestCookie"].Value = "ok";

                    Response.Cookies["TestCookie"].Expires = DateTime.Now.AddMinutes(1.0);

                    Response.Redirect("/Test-Cookies.aspx");
                } else
                {
                    if(Request.QueryString["AcceptsCookies"] == "no")
                    {
                        Messager.AlertMessagerVisible = true;
                        Messager.AlertMessage = "该浏览器不支持cookie, 请开启cookie，或更换浏览器。";
                    } else
                    {
                        // Any value other than "no" hides the alert.
                        Messager.AlertMessagerVisible = false;
                    }
                }
            }
        }

        private bool ValidateUser(string userName, string passWord)
        {
            return EasyTrackerDomainModel.UserHelper.Validate(userName, passWord);
        }

        protected void LoginUser_LoggedIn(Object sender, EventArgs e)
        {
            if(User.Identity.IsAuthenticated)
            {
                Response.Redirect("~/Default.aspx");
            }
        }
    }
}
