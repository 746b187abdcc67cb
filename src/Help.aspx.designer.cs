namespace EasyTrackerSolution
{
    public partial class Help
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
