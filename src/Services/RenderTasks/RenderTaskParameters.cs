/*
 * Passes the newsletter being rendered to a render task.
 */
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Services.RenderTasks
{
    public class RenderTaskParameters
    {
        public Newsletter Newsletter { get; set; }
    }
}
