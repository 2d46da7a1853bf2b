/*
 * Extends the text/value pair with a Checked flag, which GeneralSettingsViewModel uses for its
 * template choices.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class TemplateListItemViewModel : ListItemViewModel
    {
        [JsonProperty("checked")]
        public bool Checked { get; set; }
    }
}
