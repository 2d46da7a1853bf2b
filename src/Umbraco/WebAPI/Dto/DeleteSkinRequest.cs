/*
 * JSON request body holding only a skin alias under key alias.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Dto
{
    public class DeleteSkinRequest
    {
        [JsonProperty("alias")]
        public string Alias { get; set; }
    }
}
