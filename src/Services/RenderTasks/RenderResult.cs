/*
 * Holds the subject and body being rendered for one newsletter, starting from the newsletter's
 * stored values. ResetToOrginal restores them and clears PreRendered. Clone copies the current
 * three values onto a new instance sharing the same newsletter.
 */
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Services.RenderTasks
{
    public class RenderResult
    {
        public string Subject { get; set; }
        public string MessageBody { get; set; }

        public bool PreRendered { get; set; }
        
        private Newsletter newsletter { get; set; }

        public RenderResult(Newsletter newsletter)
        {
            this.newsletter = newsletter;
            ResetToOrginal();
        }

        public void ResetToOrginal()
        {
            MessageBody = newsletter.MessageBody;
            Subject = newsletter.EmailSubject;
            PreRendered = false;
        }

        public RenderResult Clone()
        {
            return new RenderResult(newsletter){MessageBody = this.MessageBody, Subject = this.Subject, PreRendered = this.PreRendered};
        }
    }
}
