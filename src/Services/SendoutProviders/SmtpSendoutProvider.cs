/*
 * Sends each message over SMTP. It first calls the throttling manager and then asks the client
 * factory for a client, so server rotation and client renewal happen per message. The factory and
 * the throttling manager are both built from the outgoing-email configuration.
 */
using System.Net.Mail;
using NewsletterStudio.Bll;
using NewsletterStudio.Services.Mail;

namespace NewsletterStudio.Services.SendoutProviders
{
    public class SmtpSendoutProvider : SendoutProviderBase
    {
        private SmtpClientFactory _clientFactory;
        private ThrottlingManager _throttlingManager;

        public SmtpSendoutProvider()
        {
            _clientFactory = new SmtpClientFactory(ConfigManager.NewsletterStudio.OutgoingEmail);
            _throttlingManager = new ThrottlingManager(ConfigManager.NewsletterStudio.OutgoingEmail);
        }

        public override void Send(MailMessage message)
        {
            _throttlingManager.Throttle();
            _clientFactory.GetSmtpClient().Send(message);
        }
    }
}
