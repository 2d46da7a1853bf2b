/*
 * JSON request body for a page of analytics details, filtered by search text, status and url
 * within one newsletter.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class GetAnalyticsDetailsRequest
    {
        [JsonProperty("currentPageNumber")]
        public int CurrentPageNumber { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }

        [JsonProperty("searchText")]
        public string SearchText { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("newsletterId")]
        public int NewsletterId { get; set; }

        /// <summary>
        /// Asks the handler to add initial information to the response; false when the key is
        /// omitted.
        /// </summary>
        [JsonProperty("includeInitialInformationInResponse")]
        public bool IncludeInitialInformationInResponse { get; set; }
    }
}
