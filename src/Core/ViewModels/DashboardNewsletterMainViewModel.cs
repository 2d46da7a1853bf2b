/*
 * Defines the dashboard payload and its three newsletter row shapes: drafts with a scheduled date,
 * in-progress items with a whole-number progress percent, and sent items with a whole-number
 * opened percent. All dates are passed as preformatted strings. The main model also carries a
 * headline, a trial-mode flag and version strings, and it computes whether any newsletters exist.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class DashboardDraftNewsletterViewModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("createdDate")]
        public string CreatedDate { get; set; }
        [JsonProperty("scheduledDate")]
        public string ScheduledDate { get; set; }

    }

    /// <summary>
    /// ProgressPercent is an int, so any fractional progress must be rounded before it is assigned.
    /// </summary>
    public class DashboardInProgressNewsletterViewModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("createdDate")]
        public string CreatedDate { get; set; }
        [JsonProperty("progressPercent")]
        public int ProgressPercent { get; set; }

    }

    /// <summary>
    /// OpenedPercent is also an int, unlike the decimal percent used in the analytics views.
    /// </summary>
    public class DashboardSentNewsletterViewModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("sentDate")]
        public string SentDate { get; set; }

        [JsonProperty("openedPercent")]
        public int OpenedPercent { get; set; }

    }

    /// <summary>
    /// Dashboard data. Drafts, Sent and InProgress start as empty lists.
    /// </summary>
    public class DashboardNewsletterMainViewModel
    {
        public DashboardNewsletterMainViewModel()
        {
            Drafts = new List<DashboardDraftNewsletterViewModel>();
            Sent = new List<DashboardSentNewsletterViewModel>();
            InProgress = new List<DashboardInProgressNewsletterViewModel>();
        }

        [JsonProperty("headline")]
        public string Headline { get; set; }

        [JsonProperty("drafts")]
        public IList<DashboardDraftNewsletterViewModel> Drafts { get; set; }

        [JsonProperty("sent")]
        public IList<DashboardSentNewsletterViewModel> Sent { get; set; }

        [JsonProperty("inProgress")]
        public IList<DashboardInProgressNewsletterViewModel> InProgress { get; set; }

        [JsonProperty("isTrialMode")]
        public bool IsTrialMode { get; set; }

        [JsonProperty("umbracoVersion")]
        public string UmbracoVersion { get; set; }

        [JsonProperty("newsletterStudioVersion")]
        public string NewsletterStudioVersion { get; set; }

        /// <summary>
        /// This value has no setter. Json.NET reads the getter, so it is recalculated each time the
        /// model is serialized.
        /// </summary>
        [JsonProperty("hasAnyNewsletters")]
        public bool HasAnyNewsletters
        {
            get
            {
                // It is true if any of the three lists has at least one entry. Calling Any on a
                // list that a caller has set to null throws, so the lists must stay non-null.
                if (Drafts.Any() || Sent.Any() || InProgress.Any())
                {
                    return true;
                }

                return false;
            }
        }
    }
}
