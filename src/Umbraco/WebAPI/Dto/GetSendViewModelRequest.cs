/*
 * JSON request body with an id and a section string.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class GetSendViewModelRequest
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("section")]
        public string Section { get; set; }
    }
}
