/*
 * Holds a generic text/value pair for UI lists. TemplateListItemViewModel extends it with a
 * checked flag.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class ListItemViewModel
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
