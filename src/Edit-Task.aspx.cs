/*
 * Assigns stores to the employee given by the userId query value. Checked rows in the store grid
 * become new tasks, checked rows in the task grid are deleted, and both grids are rebound only
 * when at least one row was acted on.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EasyTrackerSolution
{
    public partial class Edit_Task : System.Web.UI.Page
    {
        /// <summary>
        /// A missing or non-numeric userId yields 0, and with 0 both buttons skip every row.
        /// </summary>
        protected int UserId
        {
            get
            {
                int id = 0;
                int.TryParse(Request.QueryString["userId"], out id);
                return id;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void btn_AddToTask_Click(object sender, EventArgs e)
        {
            EasyTrackerDomainModel.TaskRepository taskRepo = new EasyTrackerDomainModel.TaskRepository();
            bool hasChange = false;
            for (int i = 0; i < gv_AllStores.Rows.Count; i++)
            {
                // The checkbox is looked up in the fourth cell (index 3), and rows without it are
                // skipped; the row's data key supplies the store id.
                CheckBox cbk_AddToTask = gv_AllStores.Rows[i].Cells[3].FindControl("cbk_AddToTask") as CheckBox;
                if (cbk_AddToTask != null && cbk_AddToTask.Checked && this.UserId != 0)
                {
                    hasChange = true;
                    // Each checked store gives one Task for this user with an empty third
                    // argument. Inserts happen one row at a time, so a failure partway leaves the
                    // earlier inserts in place.
                    EasyTrackerDomainModel.Task newTask = new EasyTrackerDomainModel.Task(this.UserId, Convert.ToInt32(gv_AllStores.DataKeys[i].Value), "");
                    taskRepo.Insert(newTask);
                }
            }

            // Rebinding only after a change avoids re-querying both grids when nothing was
            // checked.
            if (hasChange)
            {
                gv_AllStores.DataBind();
                gv_Tasks.DataBind();
            }
        }

        protected void btn_RemoveFromTask_Click(object sender, EventArgs e)
        {
            EasyTrackerDomainModel.TaskRepository taskRepo = new EasyTrackerDomainModel.TaskRepository();
            bool hasChange = false;
            for (int i = 0; i < gv_Tasks.Rows.Count; i++)
            {
                CheckBox cbk_RemoveFromTask = gv_Tasks.Rows[i].Cells[3].FindControl("cbk_RemoveFromTask") as CheckBox;
                if (cbk_RemoveFromTask != null && cbk_RemoveFromTask.Checked && this.UserId != 0)
                {
                    hasChange = true;
                    // The task grid's data key is passed to Fetch, and only the first returned
                    // task is deleted.
                    IList<EasyTrackerDomainModel.Task> tasks  = taskRepo.Fetch(Convert.ToInt32(gv_Tasks.DataKeys[i].Value));
                    //only one
                    if (tasks.Count > 0)
                    {
                        taskRepo.Delete(tasks[0]);
                    }
                }
            }

            if (hasChange)
            {
                gv_AllStores.DataBind();
                gv_Tasks.DataBind();
            }
        }
    }
}
