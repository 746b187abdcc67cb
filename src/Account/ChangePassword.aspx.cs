/*
 * Code-behind for the password change page. Before the change control applies a new password, it
 * checks the typed current password against the domain user store. After a change, it redirects to
 * the control's success URL.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Web.Security;

namespace EasyTrackerSolution.Account
{
    public partial class ChangePassword : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void ChangePassword_ChangingPassword(object sender, LoginCancelEventArgs e)
        {
            // Validate receives the signed-in user's name and the typed current password; when it
            // returns false, this handler only sets the control's failure text.
            if (!EasyTrackerDomainModel.UserHelper.Validate(User.Identity.Name, ChangeUserPassword.CurrentPassword))
            {
                ChangeUserPassword.ChangePasswordFailureText = "The Current Password that you have entered is incorrect. Please try again";
                return;
            }
        }

        // Mono's ChangePassword shows its own success view instead of going to SuccessPageUrl.
        protected void ChangePassword_ChangedPassword(object sender, EventArgs e)
        {
            Response.Redirect(ChangeUserPassword.SuccessPageUrl);
        }
    }
}
