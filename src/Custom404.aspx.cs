/*
 * Code-behind for a page whose load handler does nothing, so only its markup renders.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;

namespace EasyTrackerSolution
{
    public partial class Custom404 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
           
        }
    }
}
