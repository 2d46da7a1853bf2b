/*
 * JSON request body holding only a skin name under key name.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class CreateSkinRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
