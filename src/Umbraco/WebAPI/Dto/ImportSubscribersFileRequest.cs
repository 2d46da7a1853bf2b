/*
 * JSON request body with a target mailing list id and an import type sent as an int.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class ImportSubscribersFileRequest
    {
        [JsonProperty("mailingListId")]
        public int MailingListId { get; set; }

        [JsonProperty("importSubscribersType")]
        public int ImportSubscribersType { get; set; }
    }
}
