/*
 * Holds one subscriber row: id, name, email, a subscribed date as text, a status name, a nullable
 * numeric status and the owning mailing list id.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class SubscriberViewModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("subscribed")]
        public string Subscribed { get; set; }

        [JsonProperty("statusName")]
        public string StatusName { get; set; }

        [JsonProperty("status")]
        public int? Status { get; set; }

        [JsonProperty("mailingListId")]
        public int MailingListId { get; set; }
    }
}
