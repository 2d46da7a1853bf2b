/*
 * JSON request body naming a tracking item by newsletter id and email.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class GetTrackingItemDetailsRequest
    {
        [JsonProperty("newsletterId")]
        public int NewsletterId { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
