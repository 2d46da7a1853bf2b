/*
 * Holds a mailing list reference, made of its numeric id and display name, for JSON transfer.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class MailingListViewModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
