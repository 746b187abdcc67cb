namespace EasyTrackerSolution
{
    public partial class View_Employee_Leaflet
    {
        protected global::System.Web.UI.ScriptManager scriptManager;
        protected global::System.Web.UI.WebControls.DropDownList ddl_Employee;
        protected global::System.Web.UI.WebControls.HiddenField hf_txtDateFrom;
        protected global::System.Web.UI.WebControls.HiddenField hf_txtDateTo;
        protected global::System.Web.UI.WebControls.LinkButton lnk_DownloadReport;
        protected global::System.Web.UI.UpdatePanel upd_tasks;
        protected global::System.Web.UI.WebControls.GridView gv_UserTask;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_Employee;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_Photo;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_UserTask;
    }
}
