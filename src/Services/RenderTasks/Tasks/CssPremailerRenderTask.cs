/*
 * When the CSS inliner is enabled in configuration, strips HTML comments from the body and then
 * inlines its styles.
 */
using NewsletterStudio.Bll;
using NewsletterStudio.CssInline;
using System.Text.RegularExpressions;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class CssPremailerRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            if (ConfigManager.NewsletterStudio.ActivateCssInliner)
            {
                // Singleline lets one comment span several lines. Comments are removed before
                // inlining, so styles inside them never reach the inliner.
                var cleanedString = Regex.Replace(renderResult.MessageBody, "<!--.*?-->", string.Empty, RegexOptions.Singleline);

                renderResult.MessageBody = new CssInlineHelper().InlineCss(cleanedString);
            }
        }
    }
}
