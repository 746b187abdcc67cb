/*
 * Lists issues from the past week and lets the user delete them from the grid. The grid gets its
 * data in its DataBinding handler, so every DataBind call re-queries the repository.
 */
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.DataAccessLayer.Service;
using EasyTrackerDomainModel.DataAccessLayer.Repository;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EasyTrackerSolution
{
    public partial class Resolve_Issues : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // On postbacks the grid is restored from view state instead of being re-queried.
                gv_Issue.DataBind();
            }
        }

        protected void gv_Issue_DataBinding(object sender, EventArgs e)
        {
            IssueRepository issueRepository =  new IssueRepository();
            // The range runs from seven days before now to one day after, and each issue is
            // reduced to seven fields.
            gv_Issue.DataSource = issueRepository.FetchByDate(DateTime.Now.AddDays(-7), DateTime.Now.AddDays(1)).Select(
                issue => new
                {
                    StoreId = issue.StoreId,
                     StoreName = issue.StoreName,
                      UserId = issue.UserId,
                       UserFullName = issue.UserFullName,
                        CreatedAt =issue.CreatedAt,
                         IssueId =issue.IssueId,
                          IssueDescription =issue.IssueDescription
                }
                );
        }

        protected void gv_Issue_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }

        protected void gv_Issue_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // IssueId must be among the grid's data key names for e.Keys to hold it. After the
            // delete, the rebind reloads the list without that row.
            int issueId = Convert.ToInt32(e.Keys["IssueId"]);
            IssueRepository repo = new IssueRepository();
            IIssue issue = repo.Fetch(issueId);
            repo.Delete(issue);
            this.gv_Issue.DataBind();
        }
    }
}
