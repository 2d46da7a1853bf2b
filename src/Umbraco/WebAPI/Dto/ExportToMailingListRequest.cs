/*
 * JSON request body with search text, status and url filters, a newsletter id and a mailing list
 * name, each bound to a camelCase key.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class ExportToMailingListRequest
    {
        [JsonProperty("searchText")]
        public string SearchText { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("newsletterId")]
        public int NewsletterId { get; set; }

        [JsonProperty("mailingListName")]
        public string MailingListName { get; set; }
    }
}
