/*
 * Provides small static helpers: the assembly version as text, page downloading through
 * WebPageDownloader, and pass-throughs to the global factory's Umbraco utilities for template URLs
 * and the request's scheme, host and port.
 */
using System;
using System.Reflection;
using System.Web;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Web;
using umbraco;
using umbraco.NodeFactory;
using umbraco.cms.businesslogic.macro;

namespace NewsletterStudio
{
    public static class Helper
    {
        public static string GetNewsletterStudioVersionAsString()
        {
            var info = Assembly.GetExecutingAssembly().GetName().Version;
            if (info.Revision > 0)
            {
                return string.Format("{0}.{1}.{2}.{3}", info.Major, info.Minor, info.Build, info.Revision);
            }
            return string.Format("{0}.{1}.{2}", info.Major, info.Minor, info.Build);
        }

        public static string DownloadWebPage(string url)
        {
            var dowloader = new WebPageDownloader();
            // A new downloader is created on each call; no instance is kept between calls.
            return dowloader.DownloadWebPage(url);
        }

        [Obsolete("This method is obsolete, use GlobalFactory.Current.UmbracoUtilityFacade")]
        public static string GetUrlWithTemplate(global::Umbraco.Core.Models.IContent doc)
        {
            return GlobalFactory.Current.UmbracoUtilities.GetUrlWithTemplate(doc);
        }


        /// <summary>
        /// Gets Current Http Context Request Scheme Host and Port
        /// </summary>
        public static Uri RequestSchemeHostAndPort
        {
            // Evaluated through the factory on every access; nothing is cached here.
            get { return GlobalFactory.Current.UmbracoUtilities.GetRequestSchemeHostAndPort(); }
        }

    }
}
