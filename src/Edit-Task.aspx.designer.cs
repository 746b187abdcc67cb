namespace EasyTrackerSolution
{
    public partial class Edit_Task
    {
        protected global::System.Web.UI.WebControls.Button btn_AddToTask;
        protected global::System.Web.UI.WebControls.GridView gv_AllStores;
        protected global::System.Web.UI.WebControls.Button btn_RemoveFromTask;
        protected global::System.Web.UI.WebControls.GridView gv_Tasks;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_AllStores;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_Store;
    }
}
