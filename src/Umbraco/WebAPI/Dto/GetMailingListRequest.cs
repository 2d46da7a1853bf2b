/*
 * JSON request body for one page of a mailing list's subscribers.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class GetMailingListRequest
    {
        /// <summary>
        /// One-based, because GetByMailingListId subtracts one before building its Pager.
        /// </summary>
        [JsonProperty("currentPageNumber")]
        public int CurrentPageNumber { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }

        [JsonProperty("searchText")]
        public string SearchText { get; set; }

        /// <summary>
        /// Empty or missing means no status filter.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("mailingListId")]
        public int MailingListId { get; set; }
    }
}
