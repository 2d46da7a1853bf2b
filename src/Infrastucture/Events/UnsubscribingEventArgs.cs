/*
 * Adds a Cancel flag. When a handler sets it, TrackingService.Unsubscribe skips that one alias.
 */
namespace NewsletterStudio.Infrastucture.Events
{
    public class UnsubscribingEventArgs : UnsubscribedEventArgs
    {
        public bool Cancel { get; set; }
    }
}
