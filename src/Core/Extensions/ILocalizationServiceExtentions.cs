/*
 * Looks up localized text by key, then fills its {0}-style placeholders, so "Sent to {0}" with 5
 * gives "Sent to 5".
 */
using NewsletterStudio.Core.Interfaces.Services;

namespace NewsletterStudio.Core.Extensions
{
    public static class ILocalizationServiceExtentions
    {
        public static string Get(this ILocalizationService service, string key, params object[] parameters)
        {
            return string.Format(service.Get(key), parameters);
        }
    }
}
