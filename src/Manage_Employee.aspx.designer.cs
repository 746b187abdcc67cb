namespace EasyTrackerSolution
{
    public partial class Manage_Employee
    {
        protected global::System.Web.UI.ScriptManager scriptManager;
        protected global::System.Web.UI.WebControls.MultiView mv_SearchEmployee;
        protected global::System.Web.UI.WebControls.View view_Search;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_SearchEmployeeName;
        protected global::System.Web.UI.WebControls.TextBox tb_SearchEmployeeName;
        protected global::System.Web.UI.WebControls.Button btn_SearchEmployee;
        protected global::System.Web.UI.WebControls.View view_SearchResult;
        protected global::System.Web.UI.WebControls.Button btn_SearchEmployeeReset;
        protected global::System.Web.UI.WebControls.Button btn_ExportEmployees;
        protected global::System.Web.UI.WebControls.DropDownList ddl_ItemsPerPage;
        protected global::System.Web.UI.WebControls.GridView gv_Employee;
        protected global::System.Web.UI.WebControls.TextBox tb_FullName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_FullName;
        protected global::System.Web.UI.WebControls.TextBox tb_PhoneNumber;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_PhoneNumber;
        protected global::System.Web.UI.WebControls.TextBox tb_UserName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_UserName;
        protected global::System.Web.UI.WebControls.CustomValidator cv_UserName;
        protected global::System.Web.UI.WebControls.TextBox tb_DeviceId;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_DeviceId;
        protected global::System.Web.UI.WebControls.FileUpload fu_UploadEmployee;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvFileUploader;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator revFileUploader;
        protected global::System.Web.UI.WebControls.Button btn_UploadEmployeeFromExcel;
        protected global::System.Web.UI.WebControls.LinkButton lnk_DownloadSample;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_Employee;
    }
}
