/*
 * Wraps the body in the newsletter's skin by replacing the skin's [content] marker with the
 * current body. A newsletter without a skin alias keeps its body as it is.
 */
using System;
using umbraco.BusinessLogic;
using NewsletterStudio.Infrastucture;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class FitIntoTemplateRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            if (!String.IsNullOrEmpty(parameters.Newsletter.SkinAlias))
            {
                try
                {
                    var skinForTheNewsletter = GlobalFactory.Current.SkinRepository.GetByAlias(parameters.Newsletter.SkinAlias);
                    // A skin alias with no matching skin leaves the body unwrapped.
                    if (skinForTheNewsletter != null)
                    {
                        renderResult.MessageBody = skinForTheNewsletter.Content.Replace("[content]", renderResult.MessageBody);
                    }
                }
                catch (Exception e)
                {
                    // If loading fails, the error is logged as a notice and the body stays
                    // unwrapped instead of failing the render.
                    Log.Add(LogTypes.Notify, 0, string.Format("NewsletterStudio:FitIntoTemplateRenderTask. An error accoured when trying to load template. " + e.Message + e.InnerException + e));
                }
            }
        }

    }
}
