/*
 * Abstract sender: each Send call delivers one MailMessage.
 */
using System.Net.Mail;

namespace NewsletterStudio.Services.SendoutProviders
{
    public abstract class SendoutProviderBase
    {
        public abstract void Send(MailMessage message);
    }
}
