/*
 * Code-behind for a page whose load handler does nothing, leaving output to markup.
 */
namespace EasyTrackerSolution.Account
{
    using System;
    using System.Web.UI;

    public partial class ChangePasswordSuccess : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
