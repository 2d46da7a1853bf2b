/*
 * Resolves local-link markers of the form /{localLink:x} into absolute URLs. Here x is either a
 * numeric node id or a document UDI.
 */
using System;
using System.Text.RegularExpressions;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Umbraco.CoreFeatures;
using Umbraco.Web;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class ReplaceLocalLinksRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            // The leading slash is part of the match, so it is removed together with the marker.
            Regex regex = new Regex("/\\{localLink:([^}]*)\\}");
            renderResult.MessageBody = regex.Replace(renderResult.MessageBody, GetNiceUrl);
        }

        private static string GetNiceUrl(Match match)
        {
            string localLink = match.Groups[1].Value;
            string output = string.Empty;

            // localLink is NiceUrl-number
            if (localLink.IsNumeric())
            {
                // For example, /{localLink:1234} resolves through NiceUrl(1234).
                output = umbraco.library.NiceUrl(Convert.ToInt32(localLink));
            }
            else
            {
                // localLink is a UDI string
                var docUdi = UmbracoUdi.Parse(localLink);

                var umbHelper = new UmbracoHelper(UmbracoContext.Current);
                // TypedContent returns null for unpublished or missing content: the link is then
                // left as it is.
                var content = umbHelper.TypedContent(docUdi.GuidId);
                if (content == null)
                {
                    return match.Value;
                }
                output = content.Url;
            }

            if (output.StartsWith("http"))
            {
                return output;
            }

            return string.Format("{0}{1}", ProtocolAndHost, output.Substring(1));
        }

    }
}
