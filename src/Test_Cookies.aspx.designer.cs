namespace EasyTrackerSolution
{
    public partial class Test_Cookies
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
