/*
 * Holds one subscription choice for a send: alias, name, a checked selection flag, a subscriber
 * count and an IsCountable flag carried beside that count.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class SubscriptionListItemViewModel
    {
        [JsonProperty("alias")]
        public string Alias { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("checked")]
        public bool Checked { get; set; }

        [JsonProperty("subscribersCount")]
        public int SubscribersCount { get; set; }

        [JsonProperty("isCountable")]
        public bool IsCountable { get; set; }
    }
}
