/*
 * Holds one recipient handed out by a subscription provider for a send-out.
 */
using System.Collections.Generic;

namespace NewsletterStudio.Bll.Providers
{
    public class Receiver
    {
        public Receiver()
        {
            // Only Fullname defaults to an empty string; Data and the other properties stay null
            // unless set.
            Fullname = "";
        }

        public string DataProviderKey {get;set;}
        public string Fullname {get;set;}
        public string Email {get;set;}
        public string SubscriptionAlias {get;set;}
        public Dictionary<string, object> Data { get; set; }
    }
}
