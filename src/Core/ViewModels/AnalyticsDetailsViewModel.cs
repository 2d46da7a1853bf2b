/*
 * Holds one page of analytics detail rows, with its pager, the total row count, the newsletter it
 * belongs to and a list of text/value URL choices.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Core.ViewModels
{
    public class AnalyticsDetailsViewModel
    {
        public AnalyticsDetailsViewModel()
        {
            // Only UrlItems gets an empty list here; Items stays null until a caller assigns it.
            UrlItems =  new List<ListItemViewModel>();
        }

        [JsonProperty("totalItemsCount")]
        public long TotalItemsCount { get; set; }

        [JsonProperty("items")]
        public List<AnalyticsDetailsItemViewModel> Items { get; set; }

        [JsonProperty("pager")]
        public IPager Pager { get; set; }

        [JsonProperty("newsletter")]
        public NewsletterViewModel Newsletter { get; set; }

        [JsonProperty("urlItems")]
        public IList<ListItemViewModel> UrlItems { get; set; }
    }
}
