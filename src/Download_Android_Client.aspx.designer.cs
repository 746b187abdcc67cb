namespace EasyTrackerSolution
{
    public partial class Download_Android_Client
    {
        protected global::System.Web.UI.ScriptManager scriptManager;
        protected global::System.Web.UI.WebControls.Button downloadAndroidClient;
    }
}
