namespace EasyTrackerSolution
{
    public partial class Edit_Employee
    {
        protected global::EasyTrackerSolution.Controls.Messager messager;
        protected global::System.Web.UI.WebControls.DetailsView dv_EditEmployee;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_Employee;
    }
}
