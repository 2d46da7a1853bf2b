/*
 * Holds the summary of one send-out for the analytics overview: per-URL click rows, the opens
 * timeline and headline figures. Opens, NotOpened, Errors, Clicked and Unsubscribed each carry a
 * count plus a percent of a total. Sent, Lists, sender details and DatabaseType are carried as
 * ready-to-show strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.ViewModels
{
    public class AnalyticsOverviewViewModel
    {
        [JsonProperty("clicks")]
        public IList<ClickSummeryViewModel> Clicks { get; set; }

        [JsonProperty("opensAfterSendOut")]
        public IList<AnalyticsOpenTimelineItem> OpensAfterSendOut { get; set; }

        /// <summary>
        /// The JSON key is spelled totalRecivers, and clients must read it under that exact name.
        /// </summary>
        [JsonProperty("totalRecivers")]
        public int TotalRecivers { get; set; }

        /// <summary>
        /// Each PercentItemViewModel computes its percent when it is constructed, so the totals
        /// passed in at build time decide these values.
        /// </summary>
        [JsonProperty("opens")]
        public PercentItemViewModel Opens { get; set; }

        [JsonProperty("notOpened")]
        public PercentItemViewModel NotOpened { get; set; }

        [JsonProperty("errors")]
        public PercentItemViewModel Errors { get; set; }

        [JsonProperty("clicked")]
        public PercentItemViewModel Clicked { get; set; }

        [JsonProperty("unsubscribed")]
        public PercentItemViewModel Unsubscribed { get; set; }

        [JsonProperty("sent")]
        public string Sent { get; set; }

        [JsonProperty("lists")]
        public string Lists { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("senderName")]
        public string SenderName { get; set; }

        [JsonProperty("senderEmail")]
        public string SenderEmail { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("folderName")]
        public string FolderName { get; set; }

        [JsonProperty("databaseType")]
        public string DatabaseType { get; set; }
    }
}
