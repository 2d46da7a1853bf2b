/*
 * Puts the Umbraco calls the pages need behind one interface: a document's URL and rendered HTML,
 * the request origin, section access and the version. The version is offered both as a method and
 * as a property.
 */
using System;

using Umbraco.Core.Models;

namespace NewsletterStudio.Core.Interfaces
{
    public interface IUmbracoUtilityFacade
    {
        string GetUrlWithTemplate(IContent doc);
        string GetRenderedContentFor(IContent doc);
        Uri GetRequestSchemeHostAndPort();
        bool CurrentUserHasAccessToSection(string sectionName);
        Version CurrentUmbracoVersion();
        Version GetCurrentUmbracoVersion { get; }
        string TruncateString(string source, int count, string addText);
    }
}
