namespace EasyTrackerSolution.Account
{
    public partial class Login
    {
        protected global::EasyTrackerSolution.Controls.Messager Messager;

        protected global::System.Web.UI.WebControls.Login LoginUser;
    }
}
