namespace EasyTrackerSolution
{
    public partial class ViewStore
    {
        protected global::System.Web.UI.WebControls.HiddenField hf_today;
        protected global::System.Web.UI.WebControls.HiddenField hf_yesterday;
        protected global::System.Web.UI.WebControls.HiddenField hf_last7days;
        protected global::System.Web.UI.WebControls.HiddenField hf_thisWeek;
        protected global::System.Web.UI.WebControls.HiddenField hf_lastWeek;
        protected global::System.Web.UI.WebControls.HiddenField hf_last30days;
        protected global::System.Web.UI.WebControls.HiddenField hf_thisMonth;
        protected global::System.Web.UI.WebControls.HiddenField hf_lastMonth;
        protected global::System.Web.UI.WebControls.HiddenField hf_stats;
        protected global::System.Web.UI.WebControls.DropDownList ddl_stores;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.HiddenField hf_txtDateFrom;
        protected global::System.Web.UI.WebControls.HiddenField hf_txtDateTo;
        protected global::System.Web.UI.WebControls.DetailsView dv_StoreDetails;
        protected global::System.Web.UI.WebControls.DataList dl_StorePhotos;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Navigation;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor PreviousPageNav;
        protected global::System.Web.UI.WebControls.Label PagerLocation;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor NextPageNav;
        protected global::System.Web.UI.WebControls.GridView gv_CheckInHistory;
        protected global::System.Web.UI.WebControls.GridView gv_Notes;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_StorePhotos;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_StoreDetail;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_Store;
        protected global::System.Web.UI.WebControls.SqlDataSource ds_ChainStores;
        protected global::System.Web.UI.WebControls.ObjectDataSource ds_TaskNotes;
    }
}
