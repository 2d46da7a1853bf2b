/*
 * Rewrites each href in the pre-rendered body so that it goes through the click-tracking page. The
 * new link carries the compressed newsletter id, a [trackemail] placeholder that the per-recipient
 * task fills later, and the encoded target URL. Preview leaves links unchanged.
 */
using System.Text.RegularExpressions;
using NewsletterStudio.Bll;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class AddClickTagsRenderTask : RenderTask
    {
        private int newsletterId;
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            // Kept in a field because the regex match callback has no access to the parameters.
            newsletterId = parameters.Newsletter.Id;
            // The capture stops at the first double quote, so only double-quoted href values are
            // rewritten.
            Regex regex = new Regex("href=\"(.*?)\"");
            renderResult.MessageBody = regex.Replace(renderResult.MessageBody, GetUrlWithClickTag);
        }
        public override void ProcessPreview(RenderResult renderResult, RenderTaskParameters parameters)
        {
            //noop
        }
        private string GetUrlWithClickTag(Match match)
        {
            string link = match.Groups[1].Value;
            //skip if a link to an anchor or mailto
            if(link.StartsWith("#") || link.StartsWith("mailto"))
            {
                return string.Format("href=\"{0}\"", link); //return link as is
            }

            //ensure there is a scheme (and for a root-relative link, the host) in front of the link
            if(link.StartsWith("//"))
                link = ProtocolAndHost.Scheme + ":" + link;
            else if(link.StartsWith("/"))
                link = ProtocolAndHost + link.Substring(1);
            else if(!link.StartsWith("http"))
                link = "http://" + link;        
            
            link = UrlEncoder.Encode(link);

            return string.Format("href=\"{0}app_plugins/newsletterstudio/pages/tracking/trackclick.aspx?nid={1}&e=[trackemail]&url={2}\"",
                            ProtocolAndHost,
                            UrlEncoder.Encode(Common.Compress(newsletterId.ToString())),
                            link);
        }
    }
}
