/*
 * Holds a send request: the chosen action, a request action, a test recipient address, the
 * newsletter and the target subscriptions. Subscriptions is not initialized and stays null unless
 * it is set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class SendNewsletterViewModel
    {
        [JsonProperty("selectedAction")]
        public string SelectedAction { get; set; }

        [JsonProperty("requestAction")]
        public string RequestAction { get; set; }

        [JsonProperty("sendTestEmailTo")]
        public string SendTestEmailTo { get; set; }      

        [JsonProperty("newsletter")]
        public NewsletterViewModel Newsletter { get; set; }     

        [JsonProperty("subscriptions")]
        public List<SubscriptionViewModel> Subscriptions { get; set; }
    }
}
