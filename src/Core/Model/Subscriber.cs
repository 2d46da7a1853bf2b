/*
 * Subscriber record for one subscription. The constructor sets ErrorCount to 0, while Status stays
 * null until a SubscriberStatus code is assigned.
 */
using System;

namespace NewsletterStudio.Core.Model
{
    public class Subscriber
    {
        public Subscriber()
        {
            this.ErrorCount = 0;            
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public DateTime SubscribeDate { get; set; }
        public int SubscriptionId { get; set; }
        public int? Status { get; set; }
        public int? ErrorCount { get; set; }
    }
}
