/*
 * The same payload as the added event, plus a Cancel flag that makes AddTrackingItem skip the
 * save.
 */
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Events
{
    public class AddingTrackingEventArgs : AddedTrackingEventArgs
    {
        public bool Cancel { get; set; }
    }
}
