/*
 * Event data for a single message: the newsletter, its MailMessage and the matching
 * EmailTrackingItem.
 */
using System;
using System.Net.Mail;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Events
{
    public class NewsletterSentUniqueEventArgs : EventArgs
    {
        public Newsletter Newsletter { get; set; }
        public MailMessage MailMessage { get; set; }
        public EmailTrackingItem EmailTrackingItem { get; set; }
    }
}
