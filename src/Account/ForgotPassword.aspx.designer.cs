namespace EasyTrackerSolution.Account
{
    public partial class ForgotPassword
    {
        protected global::System.Web.UI.WebControls.MultiView mv_forgotPassword;
        protected global::System.Web.UI.WebControls.View view_resetPassword;
        protected global::System.Web.UI.WebControls.Literal FailureText;
        protected global::System.Web.UI.WebControls.Label lb_Email;
        protected global::System.Web.UI.WebControls.TextBox tb_Email;
        protected global::System.Web.UI.WebControls.Button btn_SendPassword;
        protected global::System.Web.UI.WebControls.View view_resetPasswordSuccess;
        protected global::System.Web.UI.WebControls.Button btn_ResendEmail;
        protected global::System.Web.UI.WebControls.LinkButton btn_BackToLogin;
    }
}
