/*
 * Replaces [readonline] markers with a link to the page that renders the newsletter in a browser.
 * The link carries the compressed newsletter id, and [trackemail] is left for per-recipient
 * filling.
 */
using NewsletterStudio.Bll;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class ReadOnlineRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            var linkBase = ProtocolAndHost + 
                string.Format("app_plugins/newsletterstudio/pages/newsletterrender.aspx?nid={0}&e=[trackemail]",
                UrlEncoder.Encode(Common.Compress(parameters.Newsletter.Id.ToString())));

            // Prefixed forms are replaced first. If the bare marker were replaced first, a
            // /umbraco/ or / would stay in front of the absolute link.
            renderResult.MessageBody = renderResult.MessageBody.Replace("/umbraco/[readonline]", linkBase);
            renderResult.MessageBody = renderResult.MessageBody.Replace("/[readonline]", linkBase);
            renderResult.MessageBody = renderResult.MessageBody.Replace("[readonline]", linkBase);
        }
    }
}
