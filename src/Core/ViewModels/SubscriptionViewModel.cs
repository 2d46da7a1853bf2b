/*
 * Named group of subscription items, serialized as name and subscriptions. The constructor starts
 * it with an empty list, so callers can add items without a null check.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class SubscriptionViewModel
    {
        public SubscriptionViewModel()
        {
            Subscriptions = new List<SubscriptionListItemViewModel>();
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("subscriptions")] 
        public List<SubscriptionListItemViewModel> Subscriptions { get; set; }
    }
}
