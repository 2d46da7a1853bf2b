/*
 * Writes the text of every list item from the legacy Umbraco subscription provider to the
 * response, separated by HTML line breaks.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using NewsletterStudio.Bll.Providers;

namespace NewsletterStudio
{
    public class WebForm1 : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            foreach (var i in new UmbracoLegacySubscriptionProvider().GetListItems())
            {
                // The item text is written without HTML encoding.
                Response.Write(i.Text + "<br/>");
            }
        }
    }
}
