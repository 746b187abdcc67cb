/*
 * Reads an uploaded tab-separated text file, decoded as GB2312, and tries to create one user per
 * line, writing a result message for each processed line into the response. Lines are handled in
 * file order with a single UserRepository. Each line's full name is looked up first, and a new
 * User is inserted only when no user with that name is found.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using EasyTrackerDomainModel;

namespace EasyTrackerSolution
{
    public partial class Upload_New_Employees : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Does nothing when no file was posted. Every line must split into exactly three
        /// tab-separated fields (employee code, full name, mobile phone) with a non-empty name;
        /// other lines are skipped without any message.
        /// </summary>
        protected void btn_UploadEmployee_Click(object sender, EventArgs e)
        {
            var userRepository = new UserRepository();
            if (fu_UploadEmployee.HasFile)
            {
                using (var reader = new StreamReader(fu_UploadEmployee.PostedFile.InputStream, Encoding.GetEncoding("GB2312")))
                {
                    // Peek returns -1 at the end of the stream, so the loop runs until every line
                    // has been read.
                    while (reader.Peek() >= 0)
                    {
                        var arraystring = reader.ReadLine().Split('\t');
                        if (arraystring.Count() != 3 || arraystring[1] == "") continue;
                        var employeeCode = arraystring[0];
                        var fullName = arraystring[1];
                        var mobilePhone = arraystring[2];

                        // Any existing user with the same full name blocks the insert; only a
                        // count above zero is checked.
                        if (userRepository.FetchByFullName(fullName).Count > 0)
                        {
                            Response.Write(Server.HtmlEncode(fullName) + " already exists!");
                        }
                        else
                        {
                            // The first character is taken as the family name and the rest as the
                            // given name; a line with an empty name field was skipped above. The
                            // phone is passed in two argument positions.
                            var user = new User(fullName.Substring(1), fullName.Substring(0, 1), mobilePhone, "", mobilePhone);
                            user.EmployeeCode = employeeCode;

                            userRepository.Insert(user);

                            // A positive UserId after Insert counts as success. Messages are
                            // written one after another with no separator between lines.
                            if (user.UserId > 0)
                                Response.Write(Server.HtmlEncode(user.FullName) + " success");
                            else
                                Response.Write(Server.HtmlEncode(user.FullName) + " failed");
                        }
                    }
                }

            }
        }
    }
}
