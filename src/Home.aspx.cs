/*
 * Shows up to eight recent check-ins on the home page and serves the Android package download. The
 * feed is bound on every request, including postbacks. Each photo entry gets a camera icon, a
 * visible photo link and its own wording.
 */
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace EasyTrackerSolution
{
    public partial class Home : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The window runs from 24 hours before now to 24 hours after. Take(8) keeps the first
            // eight in the order that FetchCheckInsByDate returns them.
            IEnumerable<UpdateStream> latests = CheckInLogic.FetchCheckInsByDate(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1)).Take(8);
            rpt_Latest.DataSource = latests;
            rpt_Latest.DataBind();
        }
        protected void rpt_Latest_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            UpdateStream update = e.Item.DataItem as UpdateStream;
            // Entries of other update types keep the template's default content.
            if (update.TheUpdateType == UpdateType.Photo)
            {
                (e.Item.FindControl("lt_icon") as Literal).Text = "<i class='icon-camera'></i>";
                (e.Item.FindControl("photo") as LinkButton).Visible = true;
                (e.Item.FindControl("lt_description1") as Literal).Text = " 上传了 ";
                (e.Item.FindControl("lt_description2") as Literal).Text = " 的照片 ";
            }
        }
        protected void btn_download_Click(object sender, EventArgs e)
        {
            String apkName = "LocationTrackerV2.apk";
            String filepath = Server.MapPath("Resources/LocationTrackerV2.apk");
            // The whole file is read into one byte array before writing, so its length must fit in
            // an int.
            FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            byte[] bt = new byte[(int)fs.Length];
            fs.Read(bt, 0, bt.Length);
            fs.Close();
            Response.ContentType = "application/octet-stream";
            //通知浏览器下载文件而不是打开
            Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(apkName, System.Text.Encoding.UTF8));
            Response.BinaryWrite(bt);
            Response.Flush();
            // Response.End stops the page after the file bytes, so no page markup follows them.
            Response.End();
        }
    }
}
