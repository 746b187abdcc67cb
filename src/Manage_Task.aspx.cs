/*
 * Manages which stores each user has tasks at. gv_UserTaskByUserId gets its data in its
 * DataBinding handler, which groups the tasks matching the search box by user, so every handler
 * that changes tasks or the search calls DataBind afterwards. Saving an edited row compares the
 * posted comma-separated store ids with the user's current tasks, then inserts and deletes tasks
 * to match. Excel import reads chain, store, employee and task columns, resolves store and user by
 * name, and inserts one task per row, writing a success or failure list item for each. Export
 * writes the same columns for the current search to a sheet named "布置任务", the sheet name the
 * import looks for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Service;
using EasyTrackerDomainModel.DataAccessLayer.ValueObject;
using Excel;
using OfficeOpenXml;
using OfficeOpenXml.DataValidation;

namespace EasyTrackerSolution
{
    public partial class Manage_Task: Page
    {
        /// <summary>
        /// Indexes of the two views in mv_SearchTask: the search form and the result view with the
        /// reset button.
        /// </summary>
        private const int Search_Task_View = 0;
        private const int Search_Task_Result_View = 1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if(Page.IsPostBack)
            {
                // On a postback the grids are only rebound when the posting control is
                // "InsertUserTask"; other postbacks rely on view state or rebind in their own
                // handlers. A postback with no __EVENTTARGET value gives null, which matches nothing.
                var controlName = Request["__EVENTTARGET"];

                if(string.Compare(controlName, "InsertUserTask")==0)
                {
                    gv_UserTaskByUserId.DataBind();
                    gv_UserTask.DataBind();
                }
            }
            else
            {
               // On the first request only the grouped grid is bound here.
               gv_UserTaskByUserId.DataBind();                
            }
        }

        protected void gv_UserTaskByUserId_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The grid's data is built in gv_UserTaskByUserId_DataBinding, so setting EditIndex
            // only takes effect after this rebind.
            gv_UserTaskByUserId.EditIndex = e.NewEditIndex;

            gv_UserTaskByUserId.DataBind();

            // Runs the client function initTaskEdit once the response loads, including after a
            // partial postback through the ScriptManager.
            ScriptManager.RegisterStartupScript(this, Page.GetType(), "editing", "initTaskEdit()", true);
        }

        protected void gv_UserTaskByUserId_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            gv_UserTaskByUserId.EditIndex = -1;

            // The grid's own cancel handling is skipped; leaving edit mode comes from the index
            // reset and the rebind.
            e.Cancel = true;

            gv_UserTaskByUserId.DataBind();
        }

        protected void gv_UserTaskByUserId_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            var taskRepo = new TaskRepository();

            // 取出选中的 store id 
            var storeIds = (gv_UserTaskByUserId.Rows[e.RowIndex].FindControl("hf_storeIdAll") as HiddenField).Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // An empty hidden field gives no store ids, so every task of the user is deleted below.
            var user_id = Convert.ToInt32(e.Keys["user_id"]);

            // The user's current tasks; their store ids are the list the posted ids are compared
            // against.
            List<Task> taskStoreList = TaskLogic.FetchByUserId(user_id).ToList();

            // 取出原本的 storeid
            List<int> oldStoreIds = taskStoreList.Select(i => i.StoreId).ToList();

            // 添加 新出现的 store   
            foreach(var id in storeIds)
            {
                var storeId = Convert.ToInt32(id);

                // Example: current stores 3, 5, 7 and posted "5,9": 9 is inserted, 5 is removed
                // from oldStoreIds, and 3 and 7 are left over to be deleted.
                if(!oldStoreIds.Contains(storeId))
                {
                    taskRepo.Insert(new Task(user_id, storeId,""));
                } else
                {
                    oldStoreIds.Remove(storeId);
                }
            }

            // 删除 遗留的 store
            foreach(var storeId in oldStoreIds)
            {
                // Each leftover store id is matched to the user's task at that store in the list
                // fetched before the inserts.
                taskRepo.Delete(taskStoreList.Find(i => i.UserId == user_id && i.StoreId == storeId));
            }

            // Leaves edit mode before the rebind shows the saved stores.
            gv_UserTaskByUserId.EditIndex = -1;

            gv_UserTaskByUserId.DataBind();
        }


        protected void ds_UserTask_Deleted(object sender, ObjectDataSourceStatusEventArgs e)
        {
            // The delete method's return value is cast to int as the number of deleted rows; when
            // it is null, no message is shown and the grid is only rebound.
            var count = e.ReturnValue;

            if(count != null)
            {
                var deleteCount = (int)count;

                if(deleteCount > 0)
                {
                    messager_Task.AlertMessagerVisible = true;
                    messager_Task.AlertMessage = "已经将该任务删除";
                } else
                {
                    messager_Task.AlertMessagerVisible = true;
                    messager_Task.AlertMessage = "任务删除失败。。。";
                }
            }
            // Runs in every case, so the grouped grid drops the deleted task.
            gv_UserTaskByUserId.DataBind();
        }
               

        protected void gv_UserTask_RowCommand(object sender, GridViewCommandEventArgs e)
        {
           
        }

    #region 搜索任务

        protected void btn_SearchTaskClick(object sender, EventArgs e)
        {
            // The rebind reads the search box text through the DataBinding handler, then the
            // result view with the reset button is shown.
            gv_UserTaskByUserId.DataBind();           

            mv_SearchTask.ActiveViewIndex = Search_Task_Result_View;
        }


        protected void btn_SearchTaskResetClick(object sender, EventArgs e)
        {
            // Clearing the box first means the rebind below uses an empty search text.
            tb_SearchTask.Text = "";

            mv_SearchTask.ActiveViewIndex = Search_Task_View;

            gv_UserTaskByUserId.DataBind();
        }

    #endregion
     
        protected void gv_UserTask_DataBound(object sender, EventArgs e)
        {            
        }


        protected void gv_UserTaskByUserId_DataBinding(object sender, EventArgs e)
        {
            // Example: tasks (user 1, "A", store 3) and (user 1, "A", store 5) become one row with
            // user_id 1, two stores in store_id_name and store_id_all_union "3,5". Tasks with
            // UserId 0 are dropped. A StoreId of 0 is left out of store_id_name but still appears
            // in the union string.
            var taskList = TaskLogic.Find(tb_SearchTask.Text.Trim());
            
            var userId_userName_storeId_storeName = from task in taskList
                                                    where task.UserId != 0
                                                    group task by new { task.UserId, task.UserFullName } into task_user

                                                    select new
                                                    {
                                                        user_id = task_user.Key.UserId,

                                                        user_name = task_user.Key.UserFullName,

                                                        store_id_name = from store
                                                                        in task_user
                                                                        where store.StoreId != 0
                                                                        select new { store_id = store.StoreId, store_name = store.StoreName },

                                                        store_id_all_union = String.Join(",", (from i in task_user select i.StoreId)
                                                                                                                 .Select(x=>x.ToString()))

                                                    } ;           

            gv_UserTaskByUserId.DataSource = userId_userName_storeId_storeName.ToList();
        }


    #region 从Excel文件中批量导入任务

        protected void btn_UploadTaskFromExcel_Click(object sender, EventArgs e)
        {
            // Store and user repositories come from application state through RepositoryHelper;
            // the task repository is created per request.
            StoreRepository storeRepo = RepositoryHelper.FetchStore(HttpContext.Current.Application);

            UserRepository userRepo = RepositoryHelper.FetchEmployee(HttpContext.Current.Application);

            TaskRepository taskRepo = new TaskRepository();

            // The reader opens only the OpenXml (.xlsx) format from the uploaded stream.
            using (var excelReader = ExcelReaderFactory.CreateOpenXmlReader(fu_UploadTask.PostedFile.InputStream))
            {
                // The first row supplies the column names, so it must hold the headers 门店系统, 门店,
                // 员工名称 and 任务.
                excelReader.IsFirstRowAsColumnNames = true;

                var excelSets = excelReader.AsDataSet();

                // A workbook with several sheets must name the task sheet "布置任务", the same name
                // the export writes; otherwise nothing is imported.
                var excelData = excelSets.Tables.Count == 1 ? excelSets.Tables[0] : excelSets.Tables["布置任务"];
                if (excelData == null)
                {
                    Response.Write("<li class='import-failed'><span class='reason'>找不到 布置任务</span></li>");
                    return;
                }

                var taskSheet = from i in excelData.AsEnumerable()
                                select new TaskReportItem()
                                {
                                    // The task cell is read as object and turned into text, so a
                                    // numeric cell still imports and an empty one becomes an empty
                                    // string.
                                    ChainStoreName = i.Field<string>("门店系统"),

                                    StoreName = i.Field<string>("门店"),

                                    EmployeeName = i.Field<string>("员工名称"),

                                    TaskDescription = (i.Field<object>("任务") != null) ? i.Field<object>("任务").ToString() : ""
                                };

                foreach(var taskReportItem in taskSheet)
                {
                    var newTask = new Task();

                    // A store must match both its name and its chain name; a row failing the store
                    // check is reported and not checked for its employee.
                    if(storeRepo.FetchByName(taskReportItem.StoreName).Where(i => i.ChainStoreName == taskReportItem.ChainStoreName).Count() == 0)
                    {
                        Response.Write(String.Format("<li class='import-failed'><span class='reason'>找不到 {0} {1}</span></li>", HttpUtility.HtmlEncode(taskReportItem.ChainStoreName), HttpUtility.HtmlEncode(taskReportItem.StoreName)));
                    } else if(userRepo.FetchByFullName(taskReportItem.EmployeeName).Count() == 0)
                    {
                        Response.Write(String.Format("<li class='import-failed'><span class='reason'>找不到 {0} </span></li>", HttpUtility.HtmlEncode(taskReportItem.EmployeeName)));
                    } else
                    {
                        try
                        {
                            // When several stores or users match a name, the first match is used.
                            newTask.StoreId = storeRepo.FetchByName(taskReportItem.StoreName).Where(i => i.ChainStoreName == taskReportItem.ChainStoreName).First().StoreId;

                            newTask.UserId = userRepo.FetchByFullName(taskReportItem.EmployeeName).First().UserId;
                            newTask.Description = taskReportItem.TaskDescription;

                            taskRepo.Insert(newTask);

                            Response.Write(String.Format("<li class='import-success'><span > {0} 在 {1} </span></li>", HttpUtility.HtmlEncode(taskReportItem.EmployeeName), HttpUtility.HtmlEncode(taskReportItem.StoreName)));
                        } catch(Exception ex)
                        {
                            // A failing row is reported with the exception message and the loop
                            // goes on to the next row.
                            Response.Write(String.Format("<li class='import-failed'><span class='reason'> {0} </span></li>", HttpUtility.HtmlEncode(ex.Message)));
                        }
                    }
                }
            }
            // Both grids are rebound so they show the imported tasks.
            gv_UserTaskByUserId.DataBind();
            gv_UserTask.DataBind();
        }

    #endregion

    #region 导出任务

        protected void btn_ExportTasks_Click(object sender, EventArgs e)
        {                   
            // Uses the same search text as the grid, so the file holds the tasks currently
            // searched for.
            var taskList = TaskLogic.Find(tb_SearchTask.Text.Trim());

            var reportTasksList = from task in taskList
                                  select new TaskReportItem()
                                  {
                                      TaskDescription = task.Description,

                                      EmployeeName = task.UserFullName,

                                      StoreName = task.StoreName,

                                      ChainStoreName = task.ChainStoreName
                                  };

            using(var package = new OfficeOpenXml.ExcelPackage())
            {
                var sheetTask = package.Workbook.Worksheets.Add("布置任务");

                // The header row goes in row 1 and the data from row 2 without headers, so the
                // columns of GetReportHeader and TaskReportItem must be in the same order.
                sheetTask.Cells["A1"].LoadFromArrays(TaskReportItem.GetReportHeader());

                sheetTask.Cells["A2"].LoadFromCollection(reportTasksList, false);


                Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

                Response.AddHeader("content-disposition", "attachment;  filename=任务导出.xlsx");

                Response.BinaryWrite(package.GetAsByteArray());
                // Ends the response so no page markup follows the file bytes.
                Response.End();
            }

            
        }

    #endregion
    }
}
