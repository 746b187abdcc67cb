/*
 * Edits one store through a DetailsView whose three dropdowns are not two-way bound. After
 * binding, the dropdown items matching the bound store's chain store, manager and importance level
 * are preselected, and a map script is started. Before an update, the dropdown selections are
 * copied into the update's new values. After a successful update, a message is shown, the stores
 * are reloaded into application state, and the view is rebound, which runs the preselection again.
 * Cancel leaves the page for the store list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Service;

namespace EasyTrackerSolution
{
    public partial class Edit_Store : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        protected void dv_EditStore_DataBound(object sender, EventArgs e)
        {
            // The as-cast yields null when no Store is bound; then no dropdown is preselected and
            // no map script is registered.
            Store detailsItem = dv_EditStore.DataItem as Store;
            if (detailsItem != null)
            {
                // FindControl searches the DetailsView's current row; a control that is absent or
                // of another type comes back null, so each dropdown is checked on its own below.
                DropDownList ddl_ImportanceLevel = dv_EditStore.FindControl("ddl_ImportanceLevel") as DropDownList;
                DropDownList ddl_ManagerName = dv_EditStore.FindControl("ddl_ManagerName") as DropDownList;
                DropDownList ddl_ChainStoreName = dv_EditStore.FindControl("ddl_ChainStoreName") as DropDownList;

                if (ddl_ChainStoreName != null)
                {
                    // FindByValue needs an exact string match on the item's Value; if the store's
                    // ChainStoreId has no matching item, the list keeps its default selection.
                    if (ddl_ChainStoreName.Items.FindByValue(detailsItem.ChainStoreId.ToString()) != null)
                    {
                        ddl_ChainStoreName.Items.FindByValue(detailsItem.ChainStoreId.ToString()).Selected = true;
                    }
                }

                if (ddl_ManagerName != null)
                {
                    if (ddl_ManagerName.Items.FindByValue(detailsItem.ManagerId.ToString()) != null)
                    {
                        ddl_ManagerName.Items.FindByValue(detailsItem.ManagerId.ToString()).Selected = true;
                    }
                }

                if (ddl_ImportanceLevel != null)
                {
                    // The enum is cast to int before ToString, so the items must carry numeric
                    // codes: a level whose underlying value is 2 matches the item value "2", not
                    // the level's name.
                    if (ddl_ImportanceLevel.Items.FindByValue(((int)detailsItem.ImportanceLevel).ToString()) != null)
                    {
                        ddl_ImportanceLevel.Items.FindByValue(((int)detailsItem.ImportanceLevel).ToString()).Selected = true;
                    }
                }

                // The selectors use the ends-with match ($=) because the rendered input ids carry
                // naming-container prefixes. The "initMap" key keeps the script from being
                // registered twice in one request.
                ScriptManager.RegisterStartupScript(this, this.Page.GetType(), "initMap",
                    String.Format("initMap( 'input[id$=tb_Latitude]', 'input[id$=tb_Longitude]' );"), true);


            }
        }

        protected void dv_EditStore_ItemCommand(object sender, DetailsViewCommandEventArgs e)
        {
            // Cancel leaves the page instead of returning the DetailsView to read-only mode;
            // Response.Redirect(string) ends the response at this point.
            if (e.CommandName == "Cancel")
            {
                Response.Redirect("/Manage-Store.aspx");
            }
        }

        protected void dv_EditStore_ItemUpdated(object sender, DetailsViewUpdatedEventArgs e)
        {
            // On a failed update no message is shown and no reload or rebind happens;
            // ExceptionHandled is not set here.
            if (e.Exception == null)
            {
                messager.AlertMessage = "已更新";
                messager.AlertMessagerVisible = true;
                messager.Visible = true;

                // after store update, reload stores
                EasyTrackerDomainModel.DataAccessLayer.Service.RepositoryHelper.LoadStores(HttpContext.Current.Application);
                // Rebinding after the reload makes the view show the saved record and runs
                // DataBound again, which reselects the dropdowns.
                dv_EditStore.DataBind();

            }

        }

        /// <summary>
        /// The dropdowns are not two-way bound, so their selections are put into the new values
        /// before the data source runs the update (Mono's DetailsView hands read-only keys).
        /// </summary>
        protected void dv_EditStore_ItemUpdating(object sender, DetailsViewUpdateEventArgs e)
        {
            DropDownList ddl_ImportanceLevel = dv_EditStore.FindControl("ddl_ImportanceLevel") as DropDownList;
            DropDownList ddl_ManagerName = dv_EditStore.FindControl("ddl_ManagerName") as DropDownList;
            DropDownList ddl_ChainStoreName = dv_EditStore.FindControl("ddl_ChainStoreName") as DropDownList;

            // All three controls must be found; if any is missing, none of the three values is
            // set.
            if (ddl_ImportanceLevel != null && ddl_ChainStoreName != null && ddl_ManagerName != null)
            {
                // The dropdowns' SelectedValue strings go in as they are, so ImportanceLevel
                // receives the same numeric code that DataBound matches against.
                e.NewValues["ImportanceLevel"] = ddl_ImportanceLevel.SelectedValue;
                e.NewValues["ChainStoreId"] = ddl_ChainStoreName.SelectedValue;
                e.NewValues["ManagerId"] = ddl_ManagerName.SelectedValue;
            }
        }





    }
}
