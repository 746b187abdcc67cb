namespace EasyTrackerSolution
{
    public partial class Manage_Task
    {
        protected global::System.Web.UI.ScriptManager scriptManager;

        protected global::System.Web.UI.WebControls.MultiView mv_SearchTask;

        protected global::System.Web.UI.WebControls.View view_SearchTask;

        protected global::System.Web.UI.WebControls.TextBox tb_SearchTask;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_SearchTask;

        protected global::System.Web.UI.WebControls.Button btn_SearchTask;

        protected global::System.Web.UI.WebControls.View view_SearchTaskResult;

        protected global::System.Web.UI.WebControls.Button btn_SearchTaskReset;

        protected global::System.Web.UI.WebControls.Button btn_ExportTasks;

        protected global::EasyTrackerSolution.Controls.Messager messager_Task;

        protected global::System.Web.UI.WebControls.GridView gv_UserTaskByUserId;

        protected global::System.Web.UI.WebControls.TextBox tb_EmployeeName;

        protected global::System.Web.UI.WebControls.HiddenField hf_storeIdAll;

        protected global::System.Web.UI.WebControls.TextBox tb_Store;

        protected global::System.Web.UI.WebControls.FileUpload fu_UploadTask;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvFileUploader;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator revFileUploader;

        protected global::System.Web.UI.WebControls.Button btn_UploadTaskFromExcel;

        protected global::System.Web.UI.WebControls.LinkButton lnk_DownloadSample;

        protected global::System.Web.UI.WebControls.GridView gv_UserTask;

        protected global::System.Web.UI.WebControls.ObjectDataSource ds_UserTask;
    }
}
