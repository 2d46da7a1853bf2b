/*
 * Replaces each [RenderUrl:address] marker in the pre-rendered body with the HTML downloaded from
 * that address.
 */
using System;
using System.Text.RegularExpressions;
using NewsletterStudio.Bll;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class RenderUrlRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            Regex regex = new Regex("\\[RenderUrl:([^]]*)\\]");
            renderResult.MessageBody = regex.Replace(renderResult.MessageBody, GetNiceUrl);
        }

        private static string GetNiceUrl(Match match)
        {
            string url = match.Groups[1].Value;
            string output;

            try
            {
                output = Helper.DownloadWebPage(url);
            }
            catch (Exception e)
            { 
                // On failure, a visible red-bordered notice goes into the body in place of the
                // content, and the error is logged. The render carries on.
                output = string.Format("<div style='padding:10px; border: 1px dotted red;'>Could not load \"{0}\". Is the address correct?</div>", url);
                umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Error, 0, 
                    string.Format("RenderUrlRenderTask: {0}. Is the url ok? Are you sure that the application is allowed to download content from the internet?", e));
            }

            return output;
        }
    }
}
