namespace EasyTrackerSolution
{
    public partial class Manage_Single_CheckIns
    {
        protected global::System.Web.UI.ScriptManager scriptManager;

        protected global::System.Web.UI.WebControls.DropDownList ddl_ItemsPerPage;

        protected global::System.Web.UI.WebControls.GridView gv_SingleCheckIn;
    }
}
