/*
 * Carries an address and the single subscription alias it was removed from, raised after
 * Api.UnSubscribe succeeds.
 */
using System;

namespace NewsletterStudio.Infrastucture.Events
{
    public class UnsubscribedEventArgs : EventArgs
    {
        public string Email { get; set; }
        public string SubscriptionAlias { get; set; }
    }
}
