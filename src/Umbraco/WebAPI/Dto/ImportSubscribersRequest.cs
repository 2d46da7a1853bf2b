/*
 * JSON request body carrying a mailing list id and a list of subscriber view models to import.
 */
using NewsletterStudio.Core.ViewModels;
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class ImportSubscribersRequest
    {
        [JsonProperty("mailingListId")]
        public int MailingListId { get; set; }

        [JsonProperty("subscribers")]
        public System.Collections.Generic.List<SubscriberViewModel> Subscribers { get; set; }
    }
}
