/*
 * Backs the access-denied page with an empty load handler, so only its markup renders.
 */
namespace EasyTrackerSolution
{
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    public partial class AccessDenied : Page
    {
        protected HtmlForm form1;
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
