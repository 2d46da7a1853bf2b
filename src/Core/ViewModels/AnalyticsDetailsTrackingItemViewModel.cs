/*
 * Holds one tracking event for the analytics detail view: a preformatted time stamp, an action
 * name and a URL, serialized with camelCase JSON keys.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class AnalyticsDetailsTrackingItemViewModel
    {
        [JsonProperty("timeStamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
