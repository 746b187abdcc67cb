namespace EasyTrackerSolution
{
    public partial class Resolve_Issues
    {
        protected global::System.Web.UI.ScriptManager scriptManager;
        protected global::System.Web.UI.WebControls.DropDownList ddl_ItemsPerPage;
        protected global::System.Web.UI.WebControls.GridView gv_Issue;
    }
}
