using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EasyTrackerSolution
{
    public partial class Test_Cookies : System.Web.UI.Page
    {
        /// <summary>
        /// The login page sets TestCookie and sends the browser here; a missing cookie on this
        /// request means the browser does not return cookies.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string redirUrl = Request.QueryString["redirect"];
            string cookieOK;
            if (Request.Cookies["TestCookie"] == null)
                // testcookie not returned, thus cookies are off
                cookieOK = "no";
            else
            {
                // set query string and expire the testcookie
                cookieOK = "yes";
                // A past expiry makes the browser delete the test cookie.
                Response.Cookies["TestCookie"].Expires = DateTime.Now.AddDays(-1);
            }

            // set back to the login page for login
            Response.Redirect("~/Account/Login.aspx" + "?AcceptsCookies=" + cookieOK, true);
        }
    }
}
