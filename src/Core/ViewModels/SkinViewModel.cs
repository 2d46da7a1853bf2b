/*
 * Holds a skin record, made of its numeric id, alias, display name and content string, for JSON
 * transfer.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class SkinViewModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("alias")]
        public string Alias { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
