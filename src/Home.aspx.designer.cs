namespace EasyTrackerSolution
{
    public partial class Home
    {
        protected global::System.Web.UI.WebControls.Repeater rpt_Latest;
    }
}
