namespace EasyTrackerSolution
{
    public partial class Upload_New_Stores
    {
        protected global::System.Web.UI.ScriptManager scriptManager;

        protected global::System.Web.UI.WebControls.FileUpload fu_UploadStore;

        protected global::System.Web.UI.WebControls.Button btn_UploadStore;
    }
}
