/*
 * Builds newsletters from a content node's send-out settings and sends one-off test emails.
 * CreateNewsletterFromNode makes a new Newsletter and fills it through
 * UpdateNewsletterFromViewModel. That method loads the node from the content service, renders its
 * body and applies the configured sender defaults. Every update leaves the newsletter queued for
 * immediate sending. SendTestEmail renders a preview and sends it through an SMTP client built
 * from configuration, logging any failure and returning false.
 */
using System;
using Newtonsoft.Json;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.ViewModels.Extensions;
using NewsletterStudio.Services.Mail;
using NewsletterStudio.Services.RenderTasks;
using umbraco.BusinessLogic;
using NewsletterStudio.Infrastucture.Data;
using Umbraco.Core;
using Umbraco.Core.Services;
using Umbraco.Core.Models;


namespace NewsletterStudio.Infrastucture.Services
{
    public class SendService
    {
        private INewsletterRepository _newsletterRepository;

        public SendService(INewsletterRepository newsletterRepository )
        {
            _newsletterRepository = newsletterRepository;
        }

        public bool SendTestEmail(Newsletter newsletter, string sendTestEmailTo)
        {
            try
            {
                var renderEngine = new RenderEngine(newsletter);

                // A new SMTP client factory is built from the outgoing-email configuration on
                // every call.
                var smtpFactory = new SmtpClientFactory(ConfigManager.NewsletterStudio.OutgoingEmail);
                var mailMessage = new System.Net.Mail.MailMessage(newsletter.EmailFrom, sendTestEmailTo)
                {
                    Subject = newsletter.EmailSubject,
                    Body = renderEngine.RenderPreview(),
                    IsBodyHtml = true
                };

                // From is replaced after construction so that the sender's display name goes out
                // with the address.
                mailMessage.From = new System.Net.Mail.MailAddress(newsletter.EmailFrom, newsletter.SenderName);

                smtpFactory.GetSmtpClient().Send(mailMessage);

                return true;
            }
            catch (Exception e)
            {
                // Every exception ends up here, whatever its cause. The exception message and both
                // stack traces are appended to the fixed log text.
                umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Error, 
                    0, "NewlsetterStudio:SendTestEmail. Could not send since there is no SMTP configured. Neither in /config/newsletterStudio.config-file or /web.config. Please add an SMTP-server. " +
                    "Details: " + e.Message + ", " + e.StackTrace + e.InnerException?.StackTrace);
            }

            return false;
        }

        public Newsletter CreateNewsletterFromNode(SendOutPropertyViewModel vm)
        {
            var newsletter = new Newsletter();
            // The view model is first normalised and copied; the fields that apply only at
            // creation are added on top afterwards.
            UpdateNewsletterFromViewModel(newsletter, vm);

            newsletter.CreatedDate = DateTime.Now;
            newsletter.ContentNodeId = vm.ContentNodeId;
            // The creator id is taken from the current backoffice user.
            newsletter.CreatedByUserId = User.GetCurrent().Id;

            return newsletter;
        }

        public void UpdateNewsletterFromViewModel(Newsletter ns, SendOutPropertyViewModel vm)
        {
            // Null sender name, sender email and subject become empty strings. This is written
            // back into the view model itself, so the caller sees the change too.
            if (vm.SenderName == null)
            {
                vm.SenderName = string.Empty;
            }
            if (vm.SenderEmail == null)
            {
                vm.SenderEmail = string.Empty;
            }
            if (vm.EmailSubject == null)
            {
                vm.EmailSubject = string.Empty;
            }

            // The node is loaded by id to supply both the newsletter name and the rendered message
            // body.
            var content = ApplicationContext.Current.Services.ContentService.GetById(vm.ContentNodeId);

            ns.EmailSubject = vm.EmailSubject;
            // When sender defaults are forced in configuration, the configured email and name
            // replace the view model's values, always both together.
            ns.EmailFrom = ConfigManager.NewsletterStudio.SenderDefaultsForced ? ConfigManager.NewsletterStudio.SenderDefaultEmail : vm.SenderEmail;
            ns.SenderName = ConfigManager.NewsletterStudio.SenderDefaultsForced ? ConfigManager.NewsletterStudio.SenderDefaultName : vm.SenderName;
            ns.Name = content.Name;
            
            ns.MessageBody = GlobalFactory.Current.UmbracoUtilities.GetRenderedContentFor(content);

            // The selected subscriptions are stored as one comma-separated alias string.
            ns.SubscriptionAlias = vm.Subscriptions.ValuesAsCommaSeparated();

            // these values should always be current on newsletters created from node
            ns.ScheduledSendDate = DateTime.Now;
            // Each update resets the scheduled date to now and the status to Queued, so saving an
            // existing newsletter through here queues it again at once.
            ns.Status = NewsletterStatus.Queued;
        }
    }
}
