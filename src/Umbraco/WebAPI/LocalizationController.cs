/*
 * Exposes the whole localization dictionary to the back office as JSON. Because the method name
 * starts with "Get", Web API convention maps it to GET.
 */
using System.Collections.Generic;
using NewsletterStudio.Infrastucture;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginControllerAttribute("NewsletterStudio")]
    [IsBackOffice]
    public class LocalizationController : global::Umbraco.Web.Editors.UmbracoAuthorizedJsonController
    {
        public Dictionary<string, string> GetAll()
        {
            return GlobalFactory.Current.LocalizationService.GetAll();
        }
    }
}
