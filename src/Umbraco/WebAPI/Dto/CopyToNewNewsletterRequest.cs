/*
 * JSON request body with a source newsletter id and a name, bound to camelCase keys.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class CopyToNewNewsletterRequest
    {
        [JsonProperty("sourceNewsletterId")]
        public int SourceNewsletterId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
