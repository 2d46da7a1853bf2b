/*
 * Defines two payloads: a template record with id, alias, name, content and URL, and the settings
 * for inserting URL content. The URL-insert model carries a directory-URL flag and the templates
 * it allows.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class TemplateViewModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("alias")]
        public string Alias { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }


    public class InsertUrlContentViewModel
    {
        [JsonProperty("useDirectoryUrls")]
        public bool UseDirectoryUrls { get; set; }

        [JsonProperty("allowedTemplates")]    
        public System.Collections.Generic.List<ListItemViewModel> AllowedTemplates { get; set; }

        public InsertUrlContentViewModel()
        {
            // AllowedTemplates starts as an empty list, so it serializes as [] even when no
            // templates are added.
            AllowedTemplates = new System.Collections.Generic.List<ListItemViewModel>();
        }
    }
}
