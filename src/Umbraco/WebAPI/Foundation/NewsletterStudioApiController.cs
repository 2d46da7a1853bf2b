/*
 * Base for the plugin's back-office JSON API controllers: it requires the NewsletterStudio section
 * and gives subclasses a localization service.
 */
using NewsletterStudio.Core.Interfaces.Services;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Umbraco.WebAPI.Foundation.Filters;
using Umbraco.Web.Editors;
using Umbraco.Web.WebApi;

namespace NewsletterStudio.Umbraco.WebAPI.Foundation
{
    [ApplicationAuthorize("NewsletterStudio")]
    [IsBackOffice]
    public class NewsletterStudioApiController : UmbracoAuthorizedJsonController
    {
        /// <summary>
        /// Taken from the global factory when each controller instance is created.
        /// </summary>
        protected ILocalizationService Localize = GlobalFactory.Current.LocalizationService;
    }
}
