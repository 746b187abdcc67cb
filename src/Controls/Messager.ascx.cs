/*
 * Shows an alert panel whose message the hosting page sets. Its settings live in view state, so
 * values set in one request survive postbacks. Each getter stores its default, false or an empty
 * string, on first read, so the casts never meet null. At pre-render the panel is shown only when
 * the message is non-empty and AlertMessagerVisible is true.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EasyTrackerSolution.Controls
{
    public partial class Messager: UserControl
    {
        protected void Page_PreRender(object sender, EventArgs e)
        {
            lb_AlertMessager.Text = AlertMessage;
            // Example: AlertMessagerVisible true with an empty message still hides the panel, and
            // a message with the flag false hides it too.
            if(string.IsNullOrEmpty(AlertMessage))
            {
                pnl_Alert.Visible = false;
            } else if(!AlertMessagerVisible)
            {
                pnl_Alert.Visible = false;
            } else
            {
                pnl_Alert.Visible = true;
            }
        }

        public bool AlertMessagerVisible
        {
            get
            {
                if(ViewState["AlertVisible"] == null)
                {
                    ViewState["AlertVisible"] = false;
                }

                return (bool)ViewState["AlertVisible"];
            }
            set { ViewState["AlertVisible"] = value; }
        }

        public bool RedirectButtonVisible
        {
            get
            {
                if(ViewState["RedirectVisible"] == null)
                {
                    ViewState["RedirectVisible"] = false;
                }

                return (bool)ViewState["RedirectVisible"];
            }
            set { ViewState["RedirectVisible"] = value; }
        }

        public string AlertMessage
        {
            get
            {
                if(ViewState["AlertMessage"] == null)
                {
                    ViewState["AlertMessage"] = "";
                }

                return (string)ViewState["AlertMessage"];
            }
            set { ViewState["AlertMessage"] = value; }
        }
        public string RedirectUrl
        {
            get
            {
                if(ViewState["RedirectUrl"] == null)
                {
                    ViewState["RedirectUrl"] = "";
                }

                return (string)ViewState["RedirectUrl"];
            }
            set { ViewState["RedirectUrl"] = value; }
        }
    }
}
