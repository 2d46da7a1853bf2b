/*
 * Holds one page of subscribers together with a pager and a total count typed as long. Subscribers
 * starts as an empty list, so an empty result serializes as [] rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Core.ViewModels
{
    public class SubscibersListViewModel
    {
        public SubscibersListViewModel()
        {
            Subscribers = new List<SubscriberViewModel>();
        }

        [JsonProperty("subscribers")]
        public List<SubscriberViewModel> Subscribers { get; set; }

        [JsonProperty("pager")]
        public IPager Pager { get; set; }

        [JsonProperty("totalCount")]
        public long TotalCount { get; set; }

    }
}
