/*
 * Sends a newsletter as a whole HTML page in place of the page's own markup, in one of two ways
 * chosen by the query string. With nodeId, a logged-in back-office user gets a preview built from
 * the Umbraco content node's rendered output. With nid and e, both compressed, a receiver gets the
 * newsletter rendered for their tracking item. If e cannot be decompressed, the generic preview is
 * shown instead. RenderToPage ends the response, so nothing after a branch that has rendered runs.
 */
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using System;
using System.Web.UI;
using NewsletterStudio.Services.RenderTasks;
using NewsletterStudio.Infrastucture.Web;
using umbraco.BusinessLogic;

namespace NewsletterStudio.App_Plugins.NewsletterStudio.Pages
{
    public class NewsletterRender : System.Web.UI.Page
    {
        private INewsletterRepository _newsletterRepository;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div;

        protected void Page_Load(object sender, EventArgs e)
        {
            _newsletterRepository = GlobalFactory.Current.NewsletterRepository;
            if (Request.QueryString["nodeId"] != null)
            {
                if (IsValidBackofficeUser())
                {
                    // Convert.ToInt32 throws on a non-numeric value.
                    int nodeId = Convert.ToInt32(Request.QueryString["nodeId"]);

                    var newsletterDoc = global::Umbraco.Core.ApplicationContext.Current.Services.ContentService.GetById(nodeId);
                    // Only name and body are filled in; the node is not looked up as a stored
                    // newsletter.
                    var newsletterToView = new Newsletter() { Name = newsletterDoc.Name, MessageBody = GlobalFactory.Current.UmbracoUtilities.GetRenderedContentFor(newsletterDoc) };

                    var engine = new RenderEngine(newsletterToView);

                    RenderToPage(engine.RenderPreview(), "Newsletter Preview");
                }
                else
                {
                    // Nothing is written for a visitor without a back-office user, and the request
                    // goes on to the nid check.
                    Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Error"), 0, "Someone tried to render a newsletter without permissions.");
                }
            }
            if (Request.QueryString["nid"] != null && Request.QueryString["e"] != null)
            {
                Newsletter newsletter;
                var compressedReciverEmail = Request.QueryString["e"].ToString();
                // nid is decompressed outside any try, so a bad value throws here.
                var id = Convert.ToInt32(GlobalFactory.Current.Compressor.Decompress(Request.QueryString["nid"]));

                var reciverEmail = string.Empty;
                try
                {
                    reciverEmail = GlobalFactory.Current.Compressor.Decompress(compressedReciverEmail);
                }
                catch (Exception)
                {
                    // RenderPreviewOf ends the response, so the code below does not run for an
                    // undecodable address.
                    RenderPreviewOf(id);
                }
                try
                {
                    newsletter = _newsletterRepository.GetById(id);
                }
                catch (Exception ex)
                {
                    div.InnerHtml = "The newsletter that you are trying to read is probably deleted.";
                    this.Page.Title = "Can't find newsletter";
                    Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Error"), 0, ex.Message);
                    return;
                }


                var trackingItem = GlobalFactory.Current.EmailTrackingItemRepository.GetBy(reciverEmail, newsletter.Id);
                var message = new System.Net.Mail.MailMessage();
                var renderEngine = new RenderEngine(newsletter);
                // Renders with this receiver's tracking item; the MailMessage is only needed by
                // Render and is then discarded.
                RenderResult r = renderEngine.Render(trackingItem, message);
                RenderToPage(r.MessageBody, r.Subject);
            }
        }

        private void RenderPreviewOf(int newsletterId)
        {
            var newsletter = _newsletterRepository.GetById(newsletterId);
            this.Page.Title = newsletter.EmailSubject;
            var engine = new RenderEngine(newsletter);
            RenderToPage(engine.RenderPreview(), "Newsletter Preview");
        }

        private void RenderToPage(string body, string title)
        {
            // inject title to an HTML document
            var injector = new HtmlTitleInjector();

            injector.InjectTitle(title, ref body);

            // Clear drops the page markup already buffered, so only the newsletter HTML is sent,
            // and End stops the request after it.
            Response.Clear();
            Response.Write(body);
            Response.End();

        }



        private bool IsValidBackofficeUser()
        {
            try
            {
                // A user counts as valid when Umbraco returns a current user; any exception is
                // logged and treated as no user.
                return umbraco.BusinessLogic.User.GetCurrent() != null;
            }
            catch (Exception e)
            {
                Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Error"), new User(0), 0, "IsValidBackofficeUser()-error: " + e.Message + ", " + e.StackTrace);
                return false;
            }
        }

    }
}
