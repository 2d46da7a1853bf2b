/*
 * Holds one point of the opens timeline: a day-and-hour label as text and the number of opens
 * counted for it.
 */
using Newtonsoft.Json;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.ViewModels
{
    public class AnalyticsOpenTimelineItem
    {
        [JsonProperty("dayAndHour")]
        public string DayAndHour { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
