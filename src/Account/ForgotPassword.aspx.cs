/*
 * Handles a password reset request. It resets the password for the address typed in the email box,
 * mails the new password through a template, and then either switches the MultiView or shows an
 * error text. Membership and SQL exceptions are shown as their message, while other exceptions are
 * not caught here.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Policy;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Net.Mail;


using System.Security.Cryptography;
using System.Web.Configuration;

using System.Linq.Expressions;

using System.Web.Services;

using System.Net.Security;

using System.Security.Cryptography.X509Certificates;

using System.Resources;

using System.Xml.XPath;
using System.Xml.Xsl;

using EasyTrackerDomainModel.DataAccessLayer.Service;

namespace EasyTrackerSolution.Account
{
    public partial class ForgotPassword : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btn_SendPassword_Click(object sender, EventArgs e)
        {
            try
            {
                //create & change password
                EasyTrackerDomainModel.EasyTrackerMembershipProvider localUserMembershipProvider = new EasyTrackerDomainModel.EasyTrackerMembershipProvider();
                // The email box text is passed as the user name with an empty answer, and the
                // returned string is the new password. The reset happens before any mail is sent,
                // so a failed send still leaves the password changed.
                string newPassword = localUserMembershipProvider.ResetPassword(tb_Email.Text, "");


                //send email
                EasyTrackerMailer emailHandler = new EasyTrackerMailer();

                //自定义邮件标题、正文内容
                Dictionary<string, string> subject_body = new Dictionary<string, string>();
                // The new password goes to the mailer under the key NewPassword, together with the
                // template name resetPassword passed below.
                subject_body.Add("NewPassword", newPassword);

                bool success = emailHandler.SendTemplateMail(
                     subject_body,
                    "resetPassword",
                    tb_Email.Text,
                    ConfigurationManager.AppSettings["SupportEmail"],
                    "",
                    "",
                    new EasyTrackerSMTPClient());

                //show the screen to tell users that they've reset their passwords successfully
                if (success)
                {
                    // Index 1 selects the second view of the MultiView; on a failed send the first
                    // view stays and only the failure text changes.
                    mv_forgotPassword.ActiveViewIndex = 1;
                }
                else
                {
                    FailureText.Text = "邮件发送失败";
                }
            }
            catch (MembershipPasswordException ex)
            {
                FailureText.Text = ex.Message;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                FailureText.Text = ex.Message;
            }

            return;
        }
    }
}
