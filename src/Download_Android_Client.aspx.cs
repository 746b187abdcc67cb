/*
 * Sends the bundled Android client package as an attachment download when the page's button is
 * clicked.
 */
using System;
using System.Web.UI;

namespace EasyTrackerSolution
{
    public partial class Download_Android_Client : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void downloadAndroidClient_Click(object sender, EventArgs e)
        {
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("Content-Disposition", "attachment; filename=LocationTrackerV2.apk");
            Response.TransmitFile(Server.MapPath("Resources/LocationTrackerV2.apk"));
            // Ends the response so no page markup follows the file bytes.
            Response.End();
        }
    }
}
