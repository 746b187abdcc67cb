/*
 * Lists single check-ins from the last 20 days through tomorrow, showing store and employee names.
 * Each row's addToTask command turns its check-in into a task for that employee at that store,
 * unless the employee already has a task there.
 */
using System;
 
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Service;


namespace EasyTrackerSolution
{
    public partial class Manage_Single_CheckIns: Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A postback keeps the rows it was sent from, so a row's button adds that row's check-in.
            if (!IsPostBack)
            {
                gv_SingleCheckIn.DataBind();
            }
        }

        protected void gv_SingleCheckIn_DataBinding(object sender, EventArgs e)
        {
            var checkInRepo = new CheckInRepository();

            // Example: at noon on the 21st the window runs from noon on the 1st to noon on the
            // 22nd; only check-ins of type SingleCheckIn are kept.
            var singleCheckIns = checkInRepo.FetchCheckInByDate(DateTime.Now.AddDays(-20), DateTime.Now.AddDays(1))
                                                           .Where(i => i.TheCheckInType == CheckInType.SingleCheckIn);

            var storeRepo = RepositoryHelper.FetchStore(HttpContext.Current.Application);

            var userRepo = RepositoryHelper.FetchEmployee(HttpContext.Current.Application);           

            gv_SingleCheckIn.DataSource = from storeCheckIn in singleCheckIns
                                          select new
                                          {
                                              // Store and employee names are looked up per row;
                                              // StoreId is read with .Value, so a check-in without
                                              // a store id throws here.
                                              StoreId = storeCheckIn.StoreId,
                                              StoreName = storeRepo.Fetch(storeCheckIn.StoreId.Value).StoreName,
                                              UserId=storeCheckIn.UserId,
                                              FullName = userRepo.Fetch(storeCheckIn.UserId).FullName,
                                              CreatedAt = storeCheckIn.CreatedAt,
                                              CheckInId= storeCheckIn.CheckInId
                                          };
        }

        protected void gv_SingleCheckIn_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // A store that is already one of the employee's tasks is not added again.
            if (e.CommandName == "addToTask")
            {
                // The command argument carries the row's check-in id; the check-in is fetched
                // again to get its user and store.
                var CheckInId = Convert.ToInt32(e.CommandArgument);

                var checkInRepo = new CheckInRepository();

                var SingleCheckIn = checkInRepo.Fetch(CheckInId);

                var taskRepo = new TaskRepository();

                // The new task has an empty description.
                var task = new Task(SingleCheckIn.UserId, SingleCheckIn.StoreId.Value, "");

                if (!taskRepo.FetchByUserId(task.UserId).Any(i => i.StoreId == task.StoreId))
                {
                    taskRepo.Insert(task);
                }
            }
        }
    }

}
