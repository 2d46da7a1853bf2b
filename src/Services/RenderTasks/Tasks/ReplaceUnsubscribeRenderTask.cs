/*
 * Turns [unsubscribe] markers into a link to the unsubscribe page. When configuration forces a
 * footer and the body has no marker, a plain Unsubscribe link is appended. The sent link carries
 * the compressed newsletter id plus [trackemail] and [subscriptionid] for the per-recipient task
 * to fill. The preview link points at the page in preview mode.
 */
using NewsletterStudio.Bll;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class ReplaceUnsubscribeRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            bool forceIt = ConfigManager.NewsletterStudio.ForceUnsubscribeFooter;

            var linkBase = ProtocolAndHost
                + string.Format("app_plugins/newsletterstudio/pages/tracking/unsubscribe.aspx?e=[trackemail]&sb=[subscriptionid]&nid={0}",
                UrlEncoder.Encode(Common.Compress(parameters.Newsletter.Id.ToString())));

            // The check runs before the replacements below, while the marker can still be found.
            if (forceIt && !renderResult.MessageBody.Contains("[unsubscribe]"))
            {
                renderResult.MessageBody = renderResult.MessageBody
                                + string.Format("<a href=\"{0}\" style=\"background:#fff; color:#000\">Unsubscribe</a>", linkBase);
            }

            // Prefixed forms are replaced first, so a /umbraco/ or / before the marker does not
            // stay in front of the absolute link.
            renderResult.MessageBody = renderResult.MessageBody.Replace("/umbraco/[unsubscribe]", linkBase);
            renderResult.MessageBody = renderResult.MessageBody.Replace("/[unsubscribe]", linkBase);
            renderResult.MessageBody = renderResult.MessageBody.Replace("[unsubscribe]", linkBase);
        }

        public override void ProcessPreview(RenderResult renderResult, RenderTaskParameters parameters)
        {

            bool forceIt = ConfigManager.NewsletterStudio.ForceUnsubscribeFooter;

            // The preview link carries no recipient, subscription or newsletter data.
            string linkBase = ProtocolAndHost + string.Format("app_plugins/newsletterstudio/pages/tracking/unsubscribe.aspx?preview=true");

            if (forceIt && !renderResult.MessageBody.Contains("[unsubscribe]"))
            {
                renderResult.MessageBody = renderResult.MessageBody + string.Format("<a href=\"{0}\" style=\"background:#fff; color:#000\">Unsubscribe</a>", linkBase);
            }

            renderResult.MessageBody = renderResult.MessageBody.Replace("/umbraco/[unsubscribe]", linkBase);
            renderResult.MessageBody = renderResult.MessageBody.Replace("/[unsubscribe]", linkBase);
            renderResult.MessageBody = renderResult.MessageBody.Replace("[unsubscribe]", linkBase);
        }
    }
}
