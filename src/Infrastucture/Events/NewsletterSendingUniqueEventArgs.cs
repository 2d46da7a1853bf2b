/*
 * Extends the per-message sent data with a Cancel flag and a CancelMessage that handlers can set.
 */
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Events
{
    public class NewsletterSendingUniqueEventArgs : NewsletterSentUniqueEventArgs
    {
        public bool Cancel { get; set; }
        public string CancelMessage { get; set; }
    }
}
