/*
 * Appends a 1x1 image, pointing at the pixel-tracking page with the compressed newsletter id, to
 * the pre-rendered body. Preview adds nothing.
 */
using NewsletterStudio.Bll;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class AddTrackingPixelRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            string linkBase = string.Format("{0}app_plugins/newsletterstudio/pages/tracking/trackpixel.aspx?nid={1}&e=[trackemail]",
                            ProtocolAndHost,
                            UrlEncoder.Encode(Common.Compress(parameters.Newsletter.Id.ToString())));

            // The [trackemail] query value and the [subject] alt text are left as placeholders for
            // the per-recipient merge-field task to fill.
            renderResult.MessageBody = renderResult.MessageBody + string.Format("<img src=\"{0}\" width=\"1\" height=\"1\" alt=\"[subject]\" />", linkBase);
        }

        public override void ProcessPreview(RenderResult renderResult, RenderTaskParameters parameters)
        {
            //Noop
        }
    }
}
