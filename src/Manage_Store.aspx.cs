/*
 * Manages stores in a paged GridView fed by the ds_Store ObjectDataSource: keyword search, inline
 * editing, hard deletion, page-size changes, Excel export and bulk import from an uploaded
 * workbook. The grid's current query lives in three ViewState values (select method name,
 * parameter name, parameter value). Every refresh goes through gv_Store_Select, which reads those
 * values, so search and reset only rewrite them before rebinding. The import creates each store
 * through StoreRepository, resolves its chain and manager by name, and adds a task for every named
 * manager. It then reloads the stores held in application state and rebinds the grid.
 */
namespace EasyTrackerSolution
{
    using EasyTrackerDomainModel;
    using EasyTrackerDomainModel.DataAccessLayer.Service;
    using EasyTrackerDomainModel.DataAccessLayer.ValueObject;
    using EasyTrackerSolution.Controls;
    using Excel;
    using OfficeOpenXml;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public partial class Manage_Store : Page
    {
        protected ScriptManager scriptManager;
        protected MultiView mv_SearchStore;
        protected View view_SearchStore;
        protected TextBox tb_SearchStore;
        protected Button btn_SearchStore;
        protected View view_SearchStoreResult;
        protected RequiredFieldValidator rfv_SearchStore;
        protected Button btn_SearchStoreReset;
        protected Messager messager;
        protected Button btn_ExportStores;
        protected DropDownList ddl_ChangePageCount;
        protected GridView gv_Store;
        protected TextBox tb_StoreName;
        protected RequiredFieldValidator rfv_StoreName;
        protected TextBox tb_Alias;
        protected TextBox TextBox1;
        protected TextBox tb_Provience;
        protected RequiredFieldValidator rfv_Provience;
        protected TextBox tb_City;
        protected RequiredFieldValidator rfv_City;
        protected TextBox tb_District;
        protected RequiredFieldValidator rfv_District;
        protected TextBox tb_Street1;
        protected RequiredFieldValidator rfv_Street1;
        protected TextBox tb_Street2;
        protected TextBox tb_StorePhoneNumber;
        protected DropDownList ddl_ImportanceLevel;
        protected DropDownList ddl_ChainStoreId;
        protected DropDownList ddl_ManagerId;
        protected TextBox tb_Latitude;
        protected RequiredFieldValidator rfv_Latitude;
        protected TextBox tb_Longitude;
        protected RequiredFieldValidator rfv_Longitude;
        protected FileUpload fu_UploadStore;
        protected RequiredFieldValidator rfvFileUploader;
        protected RegularExpressionValidator revFileUploader;
        protected Button btn_UploadStoreFromExcel;
        protected LinkButton lnk_DownloadSample;
        protected ObjectDataSource ds_Store;
        protected SqlDataSource ds_ChainStores;
        protected ObjectDataSource ds_Employee;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.Page.IsPostBack)
            {
                // postEventSourceID is the page's name for the __EVENTTARGET form field, so this
                // reads which control raised the postback; a postback targeted at "InsertStore"
                // rebinds the grid so a newly inserted store shows up.
                String eventTarget = Request[postEventSourceID].ToString();
                if (String.Compare(eventTarget, "InsertStore") == 0)
                {
                    gv_Store.DataBind();
                }
            }
        }

        /// <summary>
        /// GridView hides its pager row when all rows fit on one page; forcing it visible keeps the
        /// pager row on screen regardless of row count.
        /// </summary>
        protected void gv_Store_PreRender(object sender, EventArgs e)
        {
            GridViewRow bottomPagerRow = gv_Store.BottomPagerRow;
            if (null != bottomPagerRow)
            {
                if (!bottomPagerRow.Visible)
                {
                    bottomPagerRow.Visible = true;
                }
            }
        }

        /// <summary>
        /// hardDelete is a custom command whose argument is the store ID; the delete runs only if
        /// the repository still knows that ID, and the grid is rebound either way so a stale row
        /// disappears.
        /// </summary>
        protected void gv_Store_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "hardDelete")
            {
                // The store repository is taken from application state rather than created per
                // request.
                StoreRepository storeRepository = RepositoryHelper.FetchStore(HttpContext.Current.Application);
                int storeId = Convert.ToInt32(e.CommandArgument);
                if (storeRepository.HaveStore(storeId))
                {
                    StoreLogic.HardDelete(storeId);
                }

                gv_Store_Select();
            }
        }

        protected void gv_Store_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // An edit index of -1 leaves edit mode; rebinding through gv_Store_Select keeps the
            // current search applied to the redrawn rows.
            gv_Store.EditIndex = -1;
            gv_Store_Select();
        }

        protected void gv_Store_PageIndexChanged(object sender, EventArgs e)
        {
            // Rebinding with the stored query keeps paging within the current search results.
            gv_Store_Select();
        }

        protected void gv_Store_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The edit index must be set before rebinding so the chosen row renders with its edit
            // template.
            gv_Store.EditIndex = e.NewEditIndex;
            gv_Store_Select();
            // Registers a client script that calls initMap on the edit row's coordinate boxes; for
            // example, editing row 2 emits initMap('input[id$=tb_Latitude]:eq(2)',
            // 'input[id$=tb_Longitude]:eq(2)'), selecting the third input whose id ends in
            // tb_Latitude and likewise for longitude.
            ScriptManager.RegisterStartupScript(this, this.Page.GetType(), "initMap",
                String.Format("initMap('input[id$=tb_Latitude]:eq({0})', 'input[id$=tb_Longitude]:eq({0})');", e.NewEditIndex), true);
        }

        protected void gv_Store_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The edit row's dropdowns are found by ID because their selections are not two-way
            // bound into the update values.
            DropDownList ddlImportanceLevel = gv_Store.Rows[e.RowIndex].FindControl("ddl_ImportanceLevel") as DropDownList;
            DropDownList ddlManagerName = gv_Store.Rows[e.RowIndex].FindControl("ddl_ManagerName") as DropDownList;
            DropDownList ddlChainStoreName = gv_Store.Rows[e.RowIndex].FindControl("ddl_ChainStoreName") as DropDownList;
            // All three dropdowns must be present; if any is missing, no keys are added and the
            // update proceeds without these values.
            if (null != ddlImportanceLevel && null != ddlChainStoreName && null != ddlManagerName)
            {
                // The selected values are passed through e.Keys, so the data source's update
                // method receives them as ImportanceLevel, ChainStoreId and ManagerId.
                e.Keys["ImportanceLevel"] = ddlImportanceLevel.SelectedValue;
                e.Keys["ChainStoreId"] = ddlChainStoreName.SelectedValue;
                e.Keys["ManagerId"] = ddlManagerName.SelectedValue;
            }
        }

        protected void gv_Store_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton hardDeleteButton = e.Row.FindControl("btn_HardDeleteStore") as LinkButton;
                if (null != hardDeleteButton)
                {
                    // Appends a browser confirmation to each data row's hard-delete button; when
                    // the user cancels, confirm returns false and the postback is not sent.
                    hardDeleteButton.OnClientClick += "return  confirm('确定要删除这个店铺吗?')";
                }
            }
        }

        protected void gv_Store_RowDeleted(object sender, GridViewDeletedEventArgs e)
        {
        }

        protected void ds_Store_Deleted(object sender, ObjectDataSourceStatusEventArgs e)
        {
            // The delete method reports its row count through the affectedRows output parameter;
            // when that parameter is absent, no message is shown.
            object affectedRows = e.OutputParameters["affectedRows"];
            if (null != affectedRows)
            {
                // The cast unboxes, so the output parameter must arrive as an int.
                int affectedNumber = (int)affectedRows;
                // Zero deleted rows is reported as the store still being assigned to staff for
                // regular visits, a positive count as success, and a negative count as a generic
                // error.
                if (affectedNumber == 0)
                {
                    messager.AlertMessage = "不能删除该店铺，该店铺已分配给其他员工定期踩点。";
                }
                else if (affectedNumber > 0)
                {
                    messager.AlertMessage = "删除成功！";
                }
                else
                {
                    messager.AlertMessage = "发生错误。。。";
                }

                messager.AlertMessagerVisible = true;
                messager.Visible = true;
            }
        }

        /// <summary>
        /// Applies the ViewState query to ds_Store by method name with a single parameter, for
        /// example Find(keyword = "mall") after a search or Fetch(StoreId = "0") by default.
        /// </summary>
        private void gv_Store_Select()
        {
            ds_Store.SelectMethod = this.StoreDataSourceSearchMethod;
            // ObjectDataSource picks the method overload by parameter names, so the previous
            // method's parameter must be cleared before the new one is added.
            ds_Store.SelectParameters.Clear();
            ds_Store.SelectParameters.Add(this.StoreDataSourceSearchTerm, this.StoreDataSourceSearchValue);
            ds_Store.Select();
            gv_Store.DataBind();
        }

        protected void btn_SearchStoreClick(object sender, EventArgs e)
        {
            // Switching to Find with the trimmed keyword and showing view 1 puts the page into its
            // search-results state until reset.
            this.StoreDataSourceSearchMethod = "Find";
            this.StoreDataSourceSearchTerm = "keyword";
            this.StoreDataSourceSearchValue = tb_SearchStore.Text.Trim();
            gv_Store_Select();
            mv_SearchStore.ActiveViewIndex = 1;
        }

        protected void btn_SearchStoreResetClick(object sender, EventArgs e)
        {
            // Restores the same query the ViewState getters default to, clears the search box and
            // returns to the search view (index 0).
            this.StoreDataSourceSearchMethod = "Fetch";
            this.StoreDataSourceSearchTerm = "StoreId";
            this.StoreDataSourceSearchValue = "0";
            gv_Store_Select();
            tb_SearchStore.Text = "";
            mv_SearchStore.ActiveViewIndex = 0;
        }

        protected void btn_ExportStores_Click(object sender, EventArgs e)
        {
            // Each object ds_Store.Select returns that is a Store becomes a StoreReportItem, and
            // OfType drops anything else; location is written as "latitude,longitude", the same
            // comma-separated form the import below splits.
            IEnumerable<StoreReportItem> inMemory = from store in ds_Store.Select().OfType<Store>()
                                                    select new StoreReportItem()
                                                    {
                                                        ChainStoreName = store.ChainStoreName,
                                                        Alias = store.Alias,
                                                        StoreCode = store.StoreCode,
                                                        StoreName = store.StoreName,
                                                        Address = store.TheAddress.ToString(),
                                                        LocationDescription = store.StoreCoordinate.Latitude + "," + store.StoreCoordinate.Longitude,
                                                        PhoneNumber = store.PhoneNumber,
                                                        ManagerName = store.ManagerName
                                                    };
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                // The sheet name matches the one the import looks for when a workbook has several
                // sheets.
                ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("店铺资料");
                worksheet.Cells["A1"].LoadFromArrays(StoreReportItem.GetReportHeader());
                // Headers are not printed here because row 1 already holds the shared report
                // header.
                worksheet.Cells["A2"].LoadFromCollection(inMemory, false);

                Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                Response.AddHeader("content-disposition", "attachment;  filename=店铺导出.xlsx");
                Response.BinaryWrite(excelPackage.GetAsByteArray());
                // Ends the response so only the workbook bytes reach the browser.
                Response.End();
            }
        }

        protected void ddl_ChangePageCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The dropdown's value is the new page size, and it takes effect on the rebind that
            // follows; a non-numeric value would make Convert.ToInt32 throw.
            gv_Store.PageSize = Convert.ToInt32(ddl_ChangePageCount.SelectedValue);
            gv_Store_Select();
        }

        protected void btn_UploadStoreFromExcel_Click(object sender, EventArgs e)
        {
            StoreRepository storeRepository = RepositoryHelper.FetchStore(HttpContext.Current.Application);
            UserRepository userRepository = RepositoryHelper.FetchEmployee(HttpContext.Current.Application);
            TaskRepository taskRepository = new TaskRepository();

            // The OpenXml reader handles .xlsx workbooks, read directly from the uploaded stream.
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateOpenXmlReader(fu_UploadStore.PostedFile.InputStream))
            {
                // Row 1 supplies the column names that the row mapping below looks up by header
                // text.
                excelReader.IsFirstRowAsColumnNames = true;
                DataSet result = excelReader.AsDataSet();
                // A single-sheet workbook is used whatever its sheet is called; with several
                // sheets, or none, the sheet named 店铺资料 is required, and when it is missing the
                // import stops with a message.
                DataTable table = result.Tables.Count == 1 ? result.Tables[0] : result.Tables["店铺资料"];
                if (table == null)
                {
                    Response.Write("找不到 店铺资料");
                    return;
                }

                // The query is lazy and runs row by row inside the foreach. A missing header or a
                // numeric cell read through Field<String> throws while the loop fetches the next
                // row. That happens outside the per-row try, so it ends the whole import. Code and
                // group number go through Convert.ToString, so numeric cells become text. Blank
                // phone and level-manager cells become empty strings, while other blank string
                // cells stay null.
                IEnumerable<StoreReportItem> storeImports = from row in table.AsEnumerable()
                                                            select new StoreReportItem()
                                                            {
                                                                ChainStoreName = row.Field<String>("门店系统"),
                                                                StoreCode = Convert.ToString(row["门店编码"]),
                                                                Alias = Convert.ToString(row["门店组号"]),
                                                                StoreName = row.Field<String>("门店"),
                                                                Address = row.Field<String>("地址"),
                                                                LocationDescription = row.Field<String>("GPS点"),
                                                                PhoneNumber = row.Field<Object>("电话") == null ? "" : row.Field<Object>("电话").ToString(),
                                                                ManagerName = row.Field<String>("业务经理"),
                                                                FirstLevelManagerName= row.Field<Object>("一级经理") == null ? "" : row.Field<Object>("一级经理").ToString(),
                                                                SecondLevelManagerName= row.Field<Object>("二级经理") == null ? "" : row.Field<Object>("二级经理").ToString(),
                                                                ThirdLevelManagerName= row.Field<Object>("三级经理") == null ? "" : row.Field<Object>("三级经理").ToString()
                                                            };

                foreach (StoreReportItem storeReportItem in storeImports)
                {
                    try
                    {
                        Store store;
                        // A name that already exists is reported and skipped, so importing the
                        // same sheet twice does not duplicate stores.
                        if (storeRepository.ExistsName(storeReportItem.StoreName))
                        {
                            Response.Write(HttpUtility.HtmlEncode(storeReportItem.StoreName) + " failed. Already exists.");
                            continue;
                        }
                        else
                        {
                            // The store name doubles as the first address part and the full
                            // address text fills the second, with the rest blank. The GPS text
                            // "39.1376,117.002" becomes latitude 39.1376 and longitude 117.002. A
                            // missing comma, a blank cell or a non-numeric part throws and the row
                            // is reported as failed.
                            store = new Store(
                                storeReportItem.StoreName,
                                new Address(storeReportItem.StoreName, storeReportItem.Address, "", "", "", ""),
                                new Coordinate(Convert.ToDecimal(storeReportItem.LocationDescription.Split(',')[0]), Convert.ToDecimal(storeReportItem.LocationDescription.Split(',')[1])),
                                storeReportItem.PhoneNumber);
                        }

                        // Imported stores all start at importance EveryDay, since the sheet has no
                        // column for it.
                        store.ImportanceLevel = StoreImportanceLevel.EveryDay;
                        // The chain is matched by exact display name in the chain-store cache; an
                        // unknown name leaves ChainStoreId as the Store constructor set it.
                        if (ChainStoreRepository.Instance.ChainStores.ContainsValue(storeReportItem.ChainStoreName))
                        {
                            store.ChainStoreId = ChainStoreRepository.Instance.ChainStores.Where(i => i.Value.Equals(storeReportItem.ChainStoreName)).First().Key;
                        }

                        // Users matching the business manager's full name and each of the three
                        // level-manager names are gathered to receive tasks; a name matching
                        // several users adds all of them.
                        IList<User> managerQueryResult = userRepository.FetchByFullName(storeReportItem.ManagerName);
                        List<User> usersAssignedByTask = new List<User>();
                        usersAssignedByTask.AddRange(managerQueryResult);
                        usersAssignedByTask.AddRange(userRepository.FetchByFullName(storeReportItem.FirstLevelManagerName));
                        usersAssignedByTask.AddRange(userRepository.FetchByFullName(storeReportItem.SecondLevelManagerName));
                        usersAssignedByTask.AddRange(userRepository.FetchByFullName(storeReportItem.ThirdLevelManagerName));

                        // The first business-manager match becomes the store's manager, falling
                        // back to UserHelper.DefaultManagerId when none matches.
                        store.ManagerId = managerQueryResult.Count() > 0 ? managerQueryResult[0].UserId : UserHelper.DefaultManagerId;

                        store.Alias = storeReportItem.Alias;
                        store.StoreCode = storeReportItem.StoreCode;

                        storeRepository.Upsert(store);

                        // A StoreId still 0 after Upsert is read as a failed save, and tasks are
                        // only created for a store that has an ID.
                        if (store.StoreId != 0)
                        {
                            Response.Write(HttpUtility.HtmlEncode(storeReportItem.StoreName) + " successful");
                            foreach (User owner in usersAssignedByTask)
                            {
                                // One task per gathered user links that user to the new store.
                                taskRepository.Insert(new Task(owner.UserId, store.StoreId, ""));
                            }
                        }
                        else
                        {
                            Response.Write(HttpUtility.HtmlEncode(storeReportItem.StoreName) + " failed");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Names and exception messages are HTML-encoded because they are written
                        // straight into the page; the loop then continues, so one bad row does not
                        // stop the others.
                        Response.Write(HttpUtility.HtmlEncode(storeReportItem.StoreName) + " failed. " + HttpUtility.HtmlEncode(ex.Message));
                    }
                }

                // After all rows are processed, the stores in application state are reloaded and
                // the grid rebinds with the current query.
                RepositoryHelper.LoadStores(this.Application);
                gv_Store_Select();
            }
        }

        /// <summary>
        /// These three ViewState-backed properties hold the grid query across postbacks. Each
        /// getter stores its default on first read: Fetch, StoreId and "0" until a search changes
        /// them.
        /// </summary>
        private String StoreDataSourceSearchMethod
        {
            get
            {
                if (this.ViewState["StoreDataSourceSearchMethod"] == null)
                {
                    this.ViewState["StoreDataSourceSearchMethod"] = "Fetch";
                }
                return (String)this.ViewState["StoreDataSourceSearchMethod"];
            }

            set
            {
                this.ViewState["StoreDataSourceSearchMethod"] = value;
            }
        }

        /// <summary>
        /// Name of the single parameter passed to the select method; it must match a parameter name
        /// of that method.
        /// </summary>
        private String StoreDataSourceSearchTerm
        {
            get
            {
                if (this.ViewState["StoreDataSourceSearchTerm"] == null)
                {
                    this.ViewState["StoreDataSourceSearchTerm"] = "StoreId";
                }
                return (String)this.ViewState["StoreDataSourceSearchTerm"];
            }

            set
            {
                this.ViewState["StoreDataSourceSearchTerm"] = value;
            }
        }

        /// <summary>
        /// Parameter value as text: the trimmed keyword after a search, otherwise "0".
        /// </summary>
        private String StoreDataSourceSearchValue
        {
            get
            {
                if (this.ViewState["StoreDataSourceSearchValue"] == null)
                {
                    this.ViewState["StoreDataSourceSearchValue"] = "0";
                }
                return (String)this.ViewState["StoreDataSourceSearchValue"];
            }

            set
            {
                this.ViewState["StoreDataSourceSearchValue"] = value;
            }
        }
    }
}
