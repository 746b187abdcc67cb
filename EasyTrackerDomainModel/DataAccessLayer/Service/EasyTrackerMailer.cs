using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web.Hosting;

namespace EasyTrackerDomainModel.DataAccessLayer.Service
{
    /// <summary>
    /// The SmtpClient of Web.config's mailSettings. Mono's SmtpClient takes only the network settings from
    /// there, so the delivery method and pickup folder are applied here; a relative folder is under the site's root.
    /// </summary>
    public class EasyTrackerSMTPClient : SmtpClient
    {
        public EasyTrackerSMTPClient()
        {
            SmtpSection section = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            DeliveryMethod = section.DeliveryMethod;
            if (DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
            {
                string folder = section.SpecifiedPickupDirectory.PickupDirectoryLocation;
                PickupDirectoryLocation = Path.IsPathRooted(folder) ? folder : HostingEnvironment.MapPath("~/" + folder);
                Directory.CreateDirectory(PickupDirectoryLocation);
            }
        }
    }

    public class EasyTrackerMailer
    {
        /// <summary>Subject and body of each template; {Key} is replaced by the value given under Key.</summary>
        private static readonly Dictionary<string, string[]> templates = new Dictionary<string, string[]>
        {
            { "resetPassword", new[] { "密码重置", "您好，\r\n\r\n您的密码已重置，新密码是：{NewPassword}\r\n请登录后修改密码。" } }
        };

        /// <summary>Sends the template mail; true when it was handed to the client.</summary>
        public bool SendTemplateMail(Dictionary<string, string> subjectBody, string templateName, string to, string from, string cc, string bcc, EasyTrackerSMTPClient client)
        {
            string subject = templates[templateName][0], body = templates[templateName][1];
            foreach (KeyValuePair<string, string> pair in subjectBody)
            {
                subject = subject.Replace("{" + pair.Key + "}", pair.Value);
                body = body.Replace("{" + pair.Key + "}", pair.Value);
            }

            using (MailMessage message = new MailMessage(from, to, subject, body))
            {
                if (!string.IsNullOrEmpty(cc)) message.CC.Add(cc);
                if (!string.IsNullOrEmpty(bcc)) message.Bcc.Add(bcc);
                try
                {
                    client.Send(message);
                    return true;
                }
                catch (SmtpException)
                {
                    return false;
                }
            }
        }
    }
}
