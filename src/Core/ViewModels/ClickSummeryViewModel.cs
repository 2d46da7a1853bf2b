/*
 * Holds one clicked URL with its click count and a click rate already formatted as text.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class ClickSummeryViewModel
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("clickCount")]
        public int ClickCount { get; set; }

        [JsonProperty("clickRate")]
        public string ClickRate { get; set; }
    }
}
