namespace EasyTrackerSolution
{
    public partial class Upload_New_Employees
    {
        protected global::System.Web.UI.ScriptManager scriptManager;

        protected global::System.Web.UI.WebControls.FileUpload fu_UploadEmployee;

        protected global::System.Web.UI.WebControls.Button btn_UploadEmployee;
    }
}
