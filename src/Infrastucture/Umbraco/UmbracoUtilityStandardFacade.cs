/*
 * Exposes Umbraco operations behind IUmbracoUtilityFacade: the version lookup, string truncation,
 * building and downloading a document's newsletter URL, the request's base address and section
 * access checks. GetRenderedContentFor depends on GetUrlWithTemplate, which uses
 * GetRequestSchemeHostAndPort for site-relative URLs, so both need a current request.
 */
using System;
using System.Linq;
using System.Web;
using umbraco;
using umbraco.cms.businesslogic.template;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces;
using Umbraco.Core.Configuration;
using Umbraco.Core.Models;

namespace NewsletterStudio.Infrastucture.Umbraco
{
    public class UmbracoUtilityStandardFacade : IUmbracoUtilityFacade
    {
        public Version GetCurrentUmbracoVersion
        {
            get { return UmbracoVersion.Current; }
        }

        public virtual string TruncateString(string source, int count, string addText)
        {
            return library.TruncateString(source, count, addText);
        }

        public virtual string GetUrlWithTemplate(IContent doc)
        {
            var id = doc.Id;
            var url = library.NiceUrl(id);
            // Looks for a template named after the document's template plus "Newsletter": a
            // document using "Article" looks for "ArticleNewsletter".
            var template = umbraco.cms.businesslogic.template.Template.GetByAlias(string.Format("{0}Newsletter", doc.Template.Alias));

            if (url.StartsWith("http"))
                return url + (template == null ? "" : "?altTemplate=" + template.Alias);

            return GetRequestSchemeHostAndPort() + url.Substring(1) + (template == null ? "" : "?altTemplate=" + template.Alias);
        }

        public virtual string GetRenderedContentFor(IContent doc)
        {
            return Helper.DownloadWebPage(GetUrlWithTemplate(doc));
        }

        public virtual Uri GetRequestSchemeHostAndPort()
        {
            var uri = HttpContext.Current.Request.Url;
            string replace = uri.Port != 80 && uri.Port != 443
                                ? string.Format(":{0}", uri.Port)
                                : string.Empty;
            return new Uri(string.Format("{0}://{1}{2}", uri.Scheme, uri.Host, replace));
        }

        public virtual bool CurrentUserHasAccessToSection(string sectionName)
        {
            // Compares application aliases with ordinal string equality, so the case must match.
            return umbraco.BusinessLogic.User.GetCurrent().Applications.Any(x => x.alias == sectionName);
        }

        public virtual Version CurrentUmbracoVersion()
        {
            return UmbracoVersion.Current;
        }
    }
}
