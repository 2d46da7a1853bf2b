/*
 * Makes root-relative and protocol-relative src attributes in the pre-rendered body absolute,
 * using the current request's scheme and host.
 */
using System.Text.RegularExpressions;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class AddFullDomainToRelativeSrcsRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            Regex regex = new Regex("src=\"(/{1,2})(.*?)\"");
            renderResult.MessageBody = regex.Replace(renderResult.MessageBody, GetFullDomainAndSrc);
        }

        private string GetFullDomainAndSrc(Match match)
        {
            if (match.Groups[1].Value.StartsWith("//"))
            {
                return "src=\"" + ProtocolAndHost.Scheme + ":" + match.Groups[1].Value + match.Groups[2].Value + "\"";
            }
            
            return string.Format("src=\"{0}{1}\"", ProtocolAndHost, match.Groups[2].Value);
        }
    }
}
