namespace EasyTrackerSolution.Controls
{
    public partial class Messager
    {
        protected global::System.Web.UI.WebControls.Panel pnl_Alert;

        protected global::System.Web.UI.WebControls.Label lb_AlertMessager;
    }
}
