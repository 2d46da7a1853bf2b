/*
 * Groups the newsletter, one tracking item and its mail message for per-recipient rendering.
 */
using System.Net.Mail;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Services.RenderTasks
{
    public class RenderTaskUniqueItemParameters
    {
        public Newsletter Newsletter { get; set; }
        public EmailTrackingItem EmailTrackingItem { get; set; }
        public MailMessage MailMessage { get; set; }
    }
}
