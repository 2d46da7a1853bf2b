/*
 * Implements IUmbracoUtilityFacade with static calls into the older umbraco library, for the
 * running Umbraco version and for string truncation.
 */
using System;
using umbraco;

namespace NewsletterStudio.Bll
{
    [Obsolete("This class is should not be used. Use the NewsletterStudio.Infrastucture.Umbraco.UmbracoUtilityStandardFacade")]
    public class UmbracoUtilityFacade : IUmbracoUtilityFacade
    {
        public Version GetCurrentUmbracoVersion
        {
            // Version.Parse throws unless the string has at least a major and minor part.
            get { return Version.Parse(GlobalSettings.CurrentVersion); }
        }

        public string TruncateString(string source, int count, string addText)
        {
            return umbraco.library.TruncateString(source, count, addText);
        }
    }
}
