/*
 * Lists stores and builds check-in statistics for the stores listed. The first load calls Select
 * on ds_StoreMany, and the search button calls it again through the "Find" method with a keyword.
 * Both paths end in ds_StoreMany_Selected, which filters by importance level and chain store,
 * binds the repeater, and counts check-ins for the listed stores. It writes window counts and two
 * yearly monthly series into hidden fields for the page's script.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using EasyTrackerDomainModel;
using System.Web;

namespace EasyTrackerSolution
{
    public partial class View_Store_All : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Select raises ds_StoreMany_Selected, where all binding and statistics happen; a
                // postback that is not a search does none of this.
                this.ds_StoreMany.Select();
              
            }
            
        }

        protected void btn_SearchMany_Click(object sender, EventArgs e)
        {
            // Clearing the parameters first leaves Keyword as the only parameter passed to "Find".
            this.ds_StoreMany.SelectMethod = "Find";
            ds_StoreMany.SelectParameters.Clear();
            ds_StoreMany.SelectParameters.Add("Keyword", this.tb_SearchMany.Text);
            ds_StoreMany.Select();
        }

        protected void ds_StoreMany_Selected(object sender, ObjectDataSourceStatusEventArgs e)
        {
            // Index 0 in either dropdown means no filter. Otherwise Enum.Parse accepts a level
            // name or a numeric string, and Convert.ToInt32 reads the chain id. The query is
            // deferred, so it runs again on every enumeration: DataBind, the id list and both
            // Count() calls.
            var storeResult = from i in (IEnumerable<Store>) e.ReturnValue
                    where ddl_ImportanceLevel.SelectedIndex == 0 || i.ImportanceLevel == (StoreImportanceLevel) Enum.Parse(typeof (StoreImportanceLevel), this.ddl_ImportanceLevel.SelectedValue)
                    where ddl_ChainStoreNames.SelectedIndex == 0 || i.ChainStoreId == Convert.ToInt32(this.ddl_ChainStoreNames.SelectedValue)
                    select new
                        {
                          i.StoreName, i.StoreId, i.ChainStoreId, i.ChainStoreName, i.ImportanceLevel, i.ImportanceLevelDescription, i.Latitude, i.Longitude, i.ManagerId ,i.ManagerName
                        };

            this.rpt_storesMany.DataSource = storeResult;
            rpt_storesMany.DataBind();

            // ToList materializes the ids once, so Contains below does not rerun the filter query
            // for each check-in.
            var storeIds = storeResult.Select(i => i.StoreId).ToList();
            // Fetches from 1 January of the previous year up to the start of tomorrow, keeping
            // only check-in entries for the listed stores.
            var checkIns = CheckInLogic.FetchCheckInsByDate(new DateTime(DateTime.Today.Year - 1, 1, 1), DateTime.Today.AddDays(1))
                .Where(i => i.TheUpdateType == UpdateType.CheckIn && storeIds.Contains(i.StoreId)).ToList();

            var checkInsGrouped = from checkIn in checkIns
                                  group checkIn by new
                                  {
                                      // CreatedAt is a string parsed with DateTime.Parse in the
                                      // current culture, and check-ins are grouped by calendar
                                      // year and month.
                                      Year = DateTime.Parse(checkIn.CreatedAt).Year,
                                      Month = DateTime.Parse(checkIn.CreatedAt).Month
                                  } into checkInGroup
                                  select new { Year = checkInGroup.Key.Year, Month = checkInGroup.Key.Month, Count = checkInGroup.Count() };

            
                
            if (storeResult.Count() == 0)
            {
                this.lt_searchResultDescription.Visible = true;
            }
            else
            {
                this.lt_searchResultDescription.Visible = false;
            }

            var daysInMonth = DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month);
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so on a Wednesday this is 3.
            var dayOfWeek = (int)DateTime.Today.DayOfWeek;

            this.lb_SearchedCount.Text = storeResult.Count().ToString();

            // All bounds are strict, so a check-in stamped exactly at midnight today falls in
            // neither today nor yesterday.
            int today = checkIns
                .Count(i => DateTime.Parse(i.CreatedAt).Ticks > DateTime.Today.Ticks);
            int yesterday = checkIns
                .Count(i => DateTime.Parse(i.CreatedAt).Ticks > DateTime.Today.AddDays(-1).Ticks && DateTime.Parse(i.CreatedAt).Ticks < DateTime.Today.Ticks);

            // The window runs from midnight seven days back (exclusive) to now, which touches
            // eight calendar days including today.
            int last7days = checkIns
                .Count(i => DateTime.Parse(i.CreatedAt).Ticks > DateTime.Today.AddDays(-7).Ticks);

            // A lower bound of Today minus dayOfWeek counts from the start of the current week.
            int thisWeek = checkIns
                .Count(i => DateTime.Parse(i.CreatedAt).Ticks > DateTime.Today.AddDays(-1 * dayOfWeek).Ticks);

            // Takes the seven days before the start of this week; on a Wednesday (3), that is from
            // Today-10 to Today-3, both exclusive.
            int lastWeek = checkIns
                .Count(i => DateTime.Parse(i.CreatedAt).Ticks > DateTime.Today.AddDays(-1 * (7 + dayOfWeek)).Ticks
                    && DateTime.Parse(i.CreatedAt).Ticks < DateTime.Today.AddDays(-1 * dayOfWeek).Ticks);

            int last30days = checkIns
                .Count(i => DateTime.Parse(i.CreatedAt).Ticks > DateTime.Today.AddDays(-30).Ticks);

            // The window spans the current month's length, not the days since the 1st; in a 31-day
            // month it is the last 31 days.
            int thisMonth = checkIns
                .Count(i => DateTime.Parse(i.CreatedAt).Ticks > DateTime.Today.AddDays(-1 * daysInMonth).Ticks);

            // A 30-day span ending where thisMonth starts; in a 31-day month it runs from Today-61
            // to Today-31, both exclusive.
            int lastMonth = checkIns
                .Count(i => DateTime.Parse(i.CreatedAt).Ticks > DateTime.Today.AddDays(-1 * (30 + daysInMonth)).Ticks
                    && DateTime.Parse(i.CreatedAt).Ticks < DateTime.Today.AddDays(-1 * daysInMonth).Ticks);


            hf_today.Value = today.ToString();
            hf_yesterday.Value = yesterday.ToString();
            hf_last7days.Value = last7days.ToString();
            hf_thisWeek.Value = thisWeek.ToString();
            hf_lastWeek.Value = lastWeek.ToString();
            hf_last30days.Value = last30days.ToString(); ;
            hf_thisMonth.Value = thisMonth.ToString();
            hf_lastMonth.Value = lastMonth.ToString();


            // Builds 24 entries, January to December of the previous year and then of the current
            // year; a month with no group adds 0.
            var checkInPerYearStat = new List<int>();
            for (var year = DateTime.Today.Year - 1; year <= DateTime.Today.Year; year++ )
            {
                for (var month = 1; month <= 12; month++)
                {
                    checkInPerYearStat.Add( checkInsGrouped.Count( i => i.Year == year && i.Month == month) > 0 
                        ? checkInsGrouped.First( i => i.Year == year && i.Month == month).Count : 0 );
                }
            }

            // Doubled braces are String.Format escapes. Each value is a quoted, comma-joined list
            // of 12 counts, for example "value" : "0,3,…", and Take and Skip split the 24 entries
            // by year.
            hf_stats.Value = String.Format(@"[{{""year"": {0}, ""value"" : ""{1}"" }},{{ ""year"" : {2}, ""value"": ""{3}"" }}]",
                DateTime.Today.Year - 1, String.Join(",", checkInPerYearStat.Take(12)),
                DateTime.Today.Year, String.Join(",", checkInPerYearStat.Skip(12).Take(12)));
            
        }
    }
}
