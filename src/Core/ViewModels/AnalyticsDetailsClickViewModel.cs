/*
 * One clicked URL with its click count, serialized to JSON as id, url and count.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class AnalyticsDetailsClickViewModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
