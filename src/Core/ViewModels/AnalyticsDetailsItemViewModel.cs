/*
 * Per-recipient analytics row serialized to JSON. It derives a display status from send status,
 * click count and tracking status, then localized text from that status. Urls, UrlsAsList and
 * TrackStatus carry JsonIgnore, so they are left out of the JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Web;

namespace NewsletterStudio.Core.ViewModels
{
    public class AnalyticsDetailsItemViewModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("status")]
        public int Status { get; set; }
        [JsonProperty("clicks")]
        public int Clicks { get; set; }
        [JsonProperty("error")]
        public string Error { get; set; }
        [JsonProperty("statusDisplayAlias")]
        public string DisplayStatusAlias
        {
            get
            {
                // Checks run in priority order: a send error wins even when clicks exist, and any
                // click beats a plain open.
                if(Status == (int)EmailTrackingStatus.Error)
                    return "faild";

                if(Clicks > 0)
                    return "openedAndClicked";

                if(TrackStatus == (int)TrackingType.Open)
                    return "opened";

                // Every TrackStatus other than Open lands here, so the final "unknown" is never
                // reached.
                if(TrackStatus != (int)TrackingType.Open)
                    return "didNotOpen";

                return "unknown";
            }
        }
        [JsonProperty("statusDisplayText")]
        public string StatusDisplayText
        {
            // The key is built from the alias, for example "ns_trackingItemStatusText-opened".
            get { return GlobalFactory.Current.LocalizationService.Get("ns_trackingItemStatusText-" + DisplayStatusAlias); }
        }
        [JsonProperty("urls"), JsonIgnore]
        public string Urls { get; set; }
        [JsonProperty("urlsAsList"), JsonIgnore]
        public List<AnalyticsDetailsClickViewModel> UrlsAsList
        {
            get
            {
                // Urls is parsed with '|' as the separator on every read; nothing is cached.
                var parser = new UrlListParser(this.Urls, '|');
                return parser.DistinctClicks.ToList();
            }
        }
        [JsonProperty("trackStatus"), JsonIgnore]
        public int TrackStatus { get; set; }
    }
}
