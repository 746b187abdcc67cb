/*
 * Shows one store's details, photos, per-employee check-in counts and task notes for a date range.
 * It also provides paging links for the photos and actions to delete or download a photo. The
 * store comes from the drop-down, which the StoreId query value can preset. The range lives in two
 * hidden fields, and when From is empty the check-in, photo and notes queries fall back to six
 * days before today through tomorrow. The photo data source's Selected handler sets the page title
 * and pager from its StorePhotosCount output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Repository;

namespace EasyTrackerSolution
{
    public partial class ViewStore : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if(!Page.IsPostBack)
            {
                ddl_stores.DataBind();

                // A StoreId that is numeric and found in the list becomes the selection.
                // Otherwise, no item is marked, and the drop-down reports its first item as
                // selected.
                if (!String.IsNullOrEmpty(Request.QueryString["StoreId"]))
                {
                    int id;
                    string _id = Request.QueryString["StoreId"];
                    if (int.TryParse(_id, out id))
                    {
                        ListItem _item = ddl_stores.Items.FindByValue(_id);
                        if (_item != null)
                        {
                            ddl_stores.ClearSelection();
                            _item.Selected = true;
                        }
                    }
                }
                else
                {
                    // Without a StoreId, the first store is selected so the grids below have a
                    // store to query.
                    if (ddl_stores.Items.Count > 0)
                    {
                        ddl_stores.Items[0].Selected = true;
                    }
                }

                // The history grid sets its own data source in its DataBinding handler, so this
                // call runs that query.
                gv_CheckInHistory.DataBind();
                gv_Notes.DataBind();
             }
         }
        protected void gv_CheckInHistory_DataBinding(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(ddl_stores.SelectedValue))
            {
                int storeId = Convert.ToInt32(ddl_stores.SelectedValue);

                DateTime from;
                DateTime to;
                // The default window runs from six days before today to the start of tomorrow,
                // which is seven whole days including today. A chosen range uses both hidden
                // fields as parsed, without adding a day to To, and DateTime.Parse throws if To is
                // empty or not a date.
                if (hf_txtDateFrom.Value == string.Empty)
                {
                    from = DateTime.Today.AddDays(-6);
                    to = DateTime.Today.AddDays(1);
                }
                else
                {
                    from = DateTime.Parse(hf_txtDateFrom.Value);
                    to = DateTime.Parse(hf_txtDateTo.Value);
                }


                IEnumerable<UpdateStream> checkIns =
                CheckInLogic.FetchCheckInsByDate(from, to).Where(i => i.StoreId == storeId); ;

                // Check-ins are first filtered to this store. Grouping on both name and id keeps
                // two employees with the same name apart, and each row pairs a name with that
                // employee's check-in count.
                var checkInStatsByUser = checkIns
                                         .GroupBy(checkIn => new
                                         {
                                             UserFullName = checkIn.UserFullName,
                                             UserId = checkIn.UserId,
                                         })
                                         .Select(checkInGroup => new
                                         {
                                             TeamMemberName = checkInGroup.Key.UserFullName,
                                             CheckInCount = checkInGroup.Count()
                                         });

                gv_CheckInHistory.DataSource = checkInStatsByUser;
            }
        }
        protected void ddl_stores_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A store change reloads all four views for the new store, while the date range stays
            // as it was.
            dl_StorePhotos.DataBind();
            dv_StoreDetails.DataBind();
            gv_CheckInHistory.DataBind();
            gv_Notes.DataBind();
        }
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            // An empty From field is filled with the default range as short date strings, so later
            // postbacks and the other handlers see the same range.
            if (hf_txtDateFrom.Value == string.Empty)
            {
                hf_txtDateFrom.Value = DateTime.Today.AddDays(-6).ToShortDateString();
                hf_txtDateTo.Value = DateTime.Today.AddDays(1).ToShortDateString();
            }
            // The photo parameters' defaults are set from the hidden fields before the rebind; the
            // Selecting handler then sets the same values as input parameters.
            this.ds_StorePhotos.SelectParameters["FromDate"].DefaultValue = hf_txtDateFrom.Value;
            this.ds_StorePhotos.SelectParameters["ToDate"].DefaultValue = hf_txtDateTo.Value;

            dl_StorePhotos.DataBind();
            gv_CheckInHistory.DataBind();
            gv_Notes.DataBind();
        }
        protected void ds_StorePhotos_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            // With no selected store the select is cancelled, but the handler still goes on to
            // fill the hidden fields and parameters.
            e.Cancel = ddl_stores.SelectedItem == null;
            if (hf_txtDateFrom.Value == string.Empty)
            {
                hf_txtDateFrom.Value = DateTime.Today.AddDays(-6).ToShortDateString();
                hf_txtDateTo.Value = DateTime.Today.AddDays(1).ToShortDateString();
            }

            e.InputParameters["FromDate"] = hf_txtDateFrom.Value;
            e.InputParameters["ToDate"] = hf_txtDateTo.Value;
        }
        protected void ds_StorePhotos_Selected(object sender, ObjectDataSourceStatusEventArgs e)
        {
            // get total number of store photos from data source. It's an out parameter
            int storePhotosCount = (int)e.OutputParameters["StorePhotosCount"];

            // The page title uses the store's display text from the drop-down.
            string storeName = this.ddl_stores.SelectedItem.Text;

            int pageIndex = 0;
            if (!String.IsNullOrEmpty(Request.QueryString["PageIndex"]))
            {
                // PageIndex comes from the pager links built below, and a non-numeric value makes
                // int.Parse throw.
                pageIndex = int.Parse(Request.QueryString["PageIndex"]);
            }

            int storeId = Convert.ToInt32(ddl_stores.SelectedValue);

            // A page size of twelve drives both the range text and the Next link.
            int pageSize = 12;

            UpdateTitles(storeName);
            UpdatePagerLocation(pageIndex, pageSize, storePhotosCount);
            UpdateNextPrevLinks(storeId, pageIndex, pageSize, storePhotosCount);
        }
        private void UpdatePagerLocation(int pageIndex, int pageSize, int photoCount)
        {
            // For example, page index 1, size 12 and 16 photos give items 13 to 24, and the end is
            // clamped to 16, so the text shows 13-16 of 16.
            int firstDisplayedItemIndex = pageIndex * pageSize + 1;
            int lastDisplayedItemIndex = pageIndex * pageSize + pageSize;
            if (lastDisplayedItemIndex > photoCount)
                lastDisplayedItemIndex = photoCount;

            // decide when to show next and previous pager links and pager values (1-5 of 16)
            bool showNavigation = photoCount > 0 ? true : false;
            if (showNavigation)
            {
                PagerLocation.Text = photoCount + " 张照片中的第 " + firstDisplayedItemIndex + "-" + lastDisplayedItemIndex + " 张";
            }
            else
            {
                // With zero photos, a fixed message replaces the range text.
                PagerLocation.Text = "该店铺还没有相关照片";
            }
        }
        private void UpdateNextPrevLinks(int storeId, int pageIndex, int pageSize, int photoCount)
        {
            String PageLinkTemplate = "View-Store.aspx?StoreId={0}&PageIndex={1}";

            // create Prev hyperlink & show or hide it
            PreviousPageNav.HRef = String.Format(PageLinkTemplate, storeId, pageIndex - 1);
            // Previous is shown only after the first page.
            PreviousPageNav.Visible = pageIndex > 0 ? true : false;

            // create Next hyperlink & show or hide it
            NextPageNav.HRef = String.Format(PageLinkTemplate, storeId, pageIndex + 1);
            // Next is shown while photos remain beyond this page. With 16 photos and size 12,
            // index 0 gives 12 < 16 and shows the link, while index 1 gives 24 < 16 and hides it.
            NextPageNav.Visible = (pageIndex + 1) * pageSize < photoCount ? true : false;
         }
        private void UpdateTitles(string title)
        {
            // set page's title
            this.Page.Title = "Stores: " + title;
        }
        protected void ds_TaskNotes_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            DateTime from;
            DateTime to;
            if (hf_txtDateFrom.Value == string.Empty)
            {
                // These are the same defaults as the history grid. The notes query gets both dates
                // as short date strings, with To not moved forward.
                from = DateTime.Today.AddDays(-6);
                to = DateTime.Today.AddDays(1);
            }
            else
            {
                from = DateTime.Parse(hf_txtDateFrom.Value);
                to = DateTime.Parse(hf_txtDateTo.Value);
            }

            e.InputParameters["from"] = from.ToShortDateString();
            e.InputParameters["to"] = to.ToShortDateString();
        }
        protected void lnk_RemovePhoto_Click(object sender, CommandEventArgs e)
        {
            // The link carries the photo id in CommandName and its app-relative path in
            // CommandArgument. Removing the leading ~/ gives a relative path, which MapPath
            // resolves against this page's folder.
            int photoId = Convert.ToInt32(e.CommandName);
            string photoPath = e.CommandArgument.ToString();
            photoPath = photoPath.Replace("~/", "");

            try
            {
                string path = Server.MapPath(photoPath);
                System.IO.FileInfo file = new System.IO.FileInfo(path);
                if (file.Exists)
                {
                    // The file is deleted before the database record, so if the record step fails
                    // the file is already gone. Any exception in either step is caught and
                    // ignored.
                    file.Delete();
                }

                PhotoRepository photoRepository = new PhotoRepository();
                Photo outPhoto = photoRepository.Fetch(photoId);
                if(outPhoto != null)
                {
                     photoRepository.Delete(outPhoto);

                     // The hidden field values are copied into the photo parameters before the
                     // rebind, so the list keeps the current range.
                     this.ds_StorePhotos.SelectParameters["FromDate"].DefaultValue = hf_txtDateFrom.Value;
                    this.ds_StorePhotos.SelectParameters["ToDate"].DefaultValue = hf_txtDateTo.Value;
                    dl_StorePhotos.DataBind();
                }
            }
            catch { }
        }

        protected void lnk_DownloadPhoto_Click(object sender, CommandEventArgs e)
        {
            // Only the DownloadPhoto command is handled; other commands do nothing.
            if (e.CommandName == "DownloadPhoto")
            {
                string photoPath = e.CommandArgument.ToString();
                photoPath = photoPath.Replace("~/", "");

                try
                {
                    string path = Server.MapPath(photoPath);
                    System.IO.FileInfo file = new System.IO.FileInfo(path);
                    if (file.Exists)
                    {
                        Response.Clear();
                        Response.ClearHeaders();
                        // With buffering off and Content-Length set, the file streams straight to
                        // the browser, and Response.End then ends the request.
                        Response.Buffer = false;
                        Response.ContentType = "application/octet-stream";
                        Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(file.Name, System.Text.Encoding.ASCII));
                        Response.AppendHeader("Content-Length", file.Length.ToString());
                        Response.WriteFile(file.FullName);
                        Response.Flush();
                        Response.End();
                    }
                    else
                    {
                    }
                }
                catch { }
            }
        }
    }
}
